// Stand-in for WK.Libraries.BetterFolderBrowserNS.BetterFolderBrowser, which NuGet does not serve:
// the members AllFiles uses, handing on to Windows Forms' FolderBrowserDialog.
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace WK.Libraries.BetterFolderBrowserNS
{
    /// <summary>
    /// Shows Windows Forms' folder dialog; Multiselect is stored but ignored, so one folder comes
    /// back in SelectedPath.
    /// </summary>
    public class BetterFolderBrowser : Component
    {
        public BetterFolderBrowser(IContainer container)
        {
            container.Add(this);
        }

        public bool Multiselect { get; set; }
        public string RootFolder { get; set; }
        public string Title { get; set; }
        public string SelectedPath { get; set; }

        public DialogResult ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { Description = Title, SelectedPath = Directory.Exists(RootFolder) ? RootFolder : "" })
            {
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    SelectedPath = dialog.SelectedPath;
                }
                return result;
            }
        }
    }
}
