/*
 * Turns byte counts into short text and rebuilds a breadcrumb strip of labels from the database
 * path of Global.CurrentFolder, one label per row.
 */
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using CybeRo;

namespace ArmorGuard
{
    public static class CommonFunctions
    {
        /// <summary>Bytes as text: 512 B, 1.5 KB, 2.25 MB, 3 GB.</summary>
        public static string FileSizeFormat(long bytes)
        {
            string[] units = { "B", "KB", "MB", "GB" };
            double size = bytes;
            int unit = 0;
            // Divides by 1024 until the value is under 1024 or the unit reaches GB, so 1536 gives
            // 1.5 KB and 5 TB stays at 5120 GB.
            while (size >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return string.Format("{0:0.##} {1}", size, units[unit]);
        }

        /// <summary>Fills the panel with the names of the open folder's path, root first.</summary>
        public static void breadcrumb(FlowLayoutPanel panel)
        {
            // Clearing first keeps a repeated call from adding a second path after the old one.
            panel.Controls.Clear();
            DataTable dt = new Database().GetBreadcrumbs(Global.CurrentFolder);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                panel.Controls.Add(new Label
                {
                    AutoSize = true,
                    Font = new Font("Microsoft Sans Serif", 12f),
                    ForeColor = Color.White,
                    Text = dt.Rows[i]["folder_name"].ToString() + (i < dt.Rows.Count - 1 ? "  >" : "")
                });
            }
        }
    }
}
