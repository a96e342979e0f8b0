/*
 * Opens the application's dialogs on the UI thread through Ui.Run and drives them by their private
 * controls. Ui.Field looks those controls up by field name and Ui.Click presses them. Ui.Run hands
 * back the message texts shown, whose first lines are compared. FormFolder is checked for its name
 * rules and what it stores, StartupSettings for keeping the download folder, and FileDetails and
 * FolderDetails for their text. AllFiles is checked for its first-run sequence and Program.SignIn
 * for storing the signed-in user.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ArmorGuard;
using ArmorGuard.Forms.app;
using ArmorGuard.Forms.dialog;
using ArmorGuard.Properties;
using CybeRo;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The dialogs that AllFiles opens, and the start's sign-in.
    /// </summary>
    public class DialogsTests
    {
        private readonly Database db = TestData.Reset();

        /// <summary>
        /// Fills FormFolder's fields and presses Create. A null size picks the first entry,
        /// otherwise the index of the row whose block_length matches; the cipher defaults to the
        /// first of Global.CipherTypes.
        /// </summary>
        private static void Create(Form dialog, string name, string encoding = "Manual", string size = null, string encryption = null)
        {
            Ui.Field<TextBox>(dialog, "txtFolderName").Text = name;
            Ui.Field<ComboBox>(dialog, "cbEncodingType").SelectedItem = encoding;
            ComboBox sizes = Ui.Field<ComboBox>(dialog, "cbBlockLength");
            sizes.SelectedIndex = size == null ? 0 : sizes.Items.Cast<DataRowView>().ToList().FindIndex(row => row["block_length"].ToString() == size);
            Ui.Field<ComboBox>(dialog, "cbEncryptionType").SelectedItem = encryption ?? Global.CipherTypes[0];
            Ui.Click(dialog, "btnCreate");
        }

        [Fact]
        public void FormFolderCreatesAFolderAndRefusesBadNames()
        {
            int a = TestData.Folder("Accounts");
            // FormFolder creates under Global.CurrentFolder, so the new folders land under
            // Accounts.
            Global.CurrentFolder = a;
            var messages = Ui.Run(() =>
            {
                var dialog = new FormFolder();
                dialog.Show();
                Assert.Equal(11, Ui.Field<ComboBox>(dialog, "cbBlockLength").Items.Count);
                // A blank name gives the required message and names with @, . or ! are refused as
                // invalid; the dialog stays open for the next try.
                foreach (string name in new[] { " ", "Tax@2024", "Tax.2024", "Tax!" })
                {
                    Create(dialog, name);
                }
                Create(dialog, "Tax", "Manual", "32768", "Serpent");
                // A valid name closes and disposes the dialog.
                Assert.True(dialog.IsDisposed);

                dialog = new FormFolder();
                dialog.Show();
                // Tax now exists under Accounts, so this dialog stays open and the next Create
                // reuses it.
                Create(dialog, "Tax");
                Assert.False(dialog.IsDisposed);
                Create(dialog, "Scans", "Automatic");
            });
            Assert.Equal(new[] { "Folder name required.", "Invalid folder name.", "Invalid folder name.", "Invalid folder name.", "Folder name already exist within the same parent directory." }, messages.Select(message => message.Split('\n')[0]));
            // Serpent is stored as 2, and the Automatic folder keeps a block value of 0 with the
            // first cipher, 0.
            Assert.Equal(new[] { "Tax|Manual|32768|2", "Scans|Automatic|0|0" }, db.GetFolders(a).Rows.Cast<DataRow>().Select(row => string.Join("|", row["folder_name"], row["block_length"], row["block_length_value"], row["encryption_type"])));
        }

        [Fact]
        public void StartupSettingsKeepsTheDownloadFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "downloads");
            Ui.Run(() =>
            {
                var dialog = new StartupSettings();
                dialog.Show();
                Ui.Field<TextBox>(dialog, "txtDownloadPath").Text = folder;
                Ui.Click(dialog, "btnSave");
            });
            // Reload rereads the persisted settings, so the check sees what btnSave saved rather
            // than only the in-memory value.
            Settings.Default.Reload();
            Assert.Equal(folder, Global.getDownloadPath());
            // Saving also creates the folder, two levels below the temp path.
            Assert.True(Directory.Exists(folder));
        }

        [Fact]
        public void FileAndFolderDetailsShowTheirRows()
        {
            int a = TestData.Folder("Accounts", blockLength: "Manual", blockLengthValue: 2048, encryptionType: 1);
            int b = TestData.Folder("Tax", a);
            TestData.File(a, "ledger", "xlsx", blocks: 2);
            // FileDetails shows Global.FileSelected and FolderDetails shows Global.FolderSelected.
            Global.FileSelected = TestData.File(b, "return", "pdf", blocks: 3);
            Global.FolderSelected = b;
            string file = null, folder = null;
            Ui.Run(() =>
            {
                var details = new FileDetails();
                details.Show();
                file = Ui.Field<Label>(details, "labelDetails").Text;
                var folderDetails = new FolderDetails();
                folderDetails.Show();
                folder = Ui.Field<Label>(folderDetails, "labelDetails").Text;
                Ui.Click(details, "btnClose");
                Assert.True(details.IsDisposed);
            });
            // The 3000-byte size shows as 3000 / 1024 = 2.93 KB; the sub-block line uses the
            // file's 2048-byte blocks.
            Assert.Equal("Name: return.pdf\r\nSize: 2.93 KB\r\nEncoding: Manual 2048\r\nEncryption: Twofish\r\nSub-blocks: 3 of 2048 bytes\r\nUploaded on: 03-14-2024 02:05 PM\r\nA-record: recreturn", file);
            // The counts take in Accounts above Tax: ledger's 2 plus return's 3 sub-blocks, and
            // 6000 / 1024 = 5.86 KB.
            Assert.Matches(@"^Name: Tax\r\nCreated on: \d\d-\d\d-\d{4} \d\d:\d\d [AP]M\r\nEncoding: Manual 4096\r\nEncryption: AES\r\nFiles: 2\r\nSub-blocks: 5\r\nSize: 5.86 KB$", folder);
        }

        [Fact]
        public void FirstRunAsksForTheDownloadFolderThenTheFirstFolder()
        {
            // With no folder open, AllFiles' first run opens StartupSettings and then FormFolder,
            // as asserted below.
            Global.CurrentFolder = 0;
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var opened = new System.Collections.Generic.List<Form>();
            AllFiles main = null;
            // A dialog's clicks are posted, so the message boxes of the first mistakes get
            // answered. A dialog left undisposed is disposed later by the finalizer thread, which
            // lays out its closed owner there; the full collections let that happen.
            var messages = Ui.Run(() =>
            {
                main = new AllFiles();
                main.Show();
            }, dialog =>
            {
                // Each dialog is handled only the first time it is reported.
                if (opened.Contains(dialog)) return;
                opened.Add(dialog);
                if (dialog is FormFolder)
                {
                    // The first-folder dialog has no caption buttons, so it cannot be closed from
                    // its title bar.
                    Assert.False(dialog.ControlBox);
                }
                dialog.BeginInvoke((Action)(() =>
                {
                    if (dialog is StartupSettings)
                    {
                        // An empty path is refused first, then the real one is saved.
                        Ui.Field<TextBox>(dialog, "txtDownloadPath").Text = "";
                        Ui.Click(dialog, "btnSave");
                        Ui.Field<TextBox>(dialog, "txtDownloadPath").Text = folder;
                        Ui.Click(dialog, "btnSave");
                    }
                    else
                    {
                        // A dotted name is refused before Documents is created.
                        Create(dialog, "bad.name");
                        Create(dialog, "Documents");
                    }
                }));
            });
            Assert.Equal(new[] { "Download folder required.", "Invalid folder name." }, messages.Select(message => message.Split('\n')[0]));
            Assert.Equal(new[] { "StartupSettings", "FormFolder" }, opened.Select(dialog => dialog.GetType().Name));
            Assert.All(opened, dialog => Assert.True(dialog.IsDisposed));
            // Dropping the list's references lets the collections below reach the dialogs.
            opened.Clear();
            for (int i = 0; i < 2; i++)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            // The new folder is the only child of the tree's root node.
            Assert.Equal(new[] { "Documents" }, Ui.Field<TreeView>(main, "treeView1").Nodes[0].Nodes.Cast<TreeNode>().Select(node => node.Text));
            Ui.Run(() => main.Dispose());
        }

        [Fact]
        public void StartSignsInAndKeepsTheUser()
        {
            StorageServer.Start();
            // SignIn answers the error message on failure and null on success, after which the
            // user's fields can be read through Global.
            Assert.Equal("Invalid email or password.", Program.SignIn("jane.doe@example.com", "wrong"));
            Assert.Null(Program.SignIn("jane.doe@example.com", "vault-pass-1"));
            Assert.Equal("1", Global.getCurrentUserField("customer_id"));
            Assert.NotEmpty(Global.getCurrentUserField("token"));
        }
    }
}
