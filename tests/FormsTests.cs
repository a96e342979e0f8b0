/*
 * Runs the main AllFiles window and its dialogs through their own event handlers. Each test starts
 * from a fresh store, a fresh temp work folder and a download path inside it. Open builds and
 * shows the window on the UI thread; Tree, List and Listed read its folder tree and file list, and
 * Select and Expand change the tree as a user would. Dispose closes the window when xUnit ends the
 * test. Handlers that no click reaches are called by name with Ui.Call, and checks read the store,
 * the queue rows, the saved settings and the message texts Ui.Run hands back.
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
using CybeRo.Models;
using Newtonsoft.Json.Linq;
using Xunit;
using File = System.IO.File;

namespace Tests
{
    /// <summary>
    /// The main window's jobs under Xvfb, through its own handlers.
    /// </summary>
    public class FormsTests : IDisposable
    {
        private readonly Database db = TestData.Reset();
        private readonly string work = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private AllFiles form;

        /// <summary>
        /// Every test starts with no folder open, user 1 signed in, and downloads going into the
        /// work folder.
        /// </summary>
        public FormsTests()
        {
            Directory.CreateDirectory(work);
            Global.CurrentFolder = 0;
            Global.CurrentUser = new JObject { ["customer_id"] = "1" };
            Settings.Default.DownloadPath = Path.Combine(work, "downloads");
        }

        public void Dispose()
        {
            // form is null when a test never opened the window; GridOrListViewIsKeptInTheSettings
            // calls this mid-test and reopens, so the last window opened is the one disposed here.
            if (form != null)
            {
                Ui.Run(() => form.Dispose());
            }
        }

        private AllFiles Open()
        {
            Ui.Run(() =>
            {
                form = new AllFiles();
                form.Show();
                // DoEvents lets messages already queued run before the test reads the window.
                Application.DoEvents();
            });
            return form;
        }

        /// <summary>
        /// Tree.Nodes[0] holds the folder hierarchy and Tree.Nodes[1] the contact groups, as the
        /// tests below rely on.
        /// </summary>
        private TreeView Tree => Ui.Field<TreeView>(form, "treeView1");
        private ListView List => Ui.Field<ListView>(form, "listView1");
        /// <summary>
        /// Only each item's first text, the file name, is compared.
        /// </summary>
        private string[] Listed => List.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();

        private void Select(TreeNode node)
        {
            Ui.Run(() => Tree.SelectedNode = node);
        }

        private TreeNode Expand(TreeNode node)
        {
            // Expanding goes through the tree's own handling on the UI thread; tests expand a node
            // before indexing into its children.
            Ui.Run(() => node.Expand());
            return node;
        }

        private static string[] Column(DataTable dt, string column)
        {
            return dt.Rows.Cast<DataRow>().Select(row => row[column].ToString()).ToArray();
        }

        private string Write(string name, int size)
        {
            // A name may include a subfolder, which is created first; the file holds the given
            // number of zero bytes.
            string path = Path.Combine(work, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        [Fact]
        public void OpenAFolderListsItsFilesAndBreadcrumbThenRefresh()
        {
            int a = TestData.Folder("Accounts");
            int b = TestData.Folder("Tax", a);
            TestData.File(b, "return", "doc");
            Open();

            // Selecting Tax under Accounts opens it: CurrentFolder follows and the list shows its
            // one file.
            Select(Expand(Tree.Nodes[0].Nodes[0]).Nodes[0]);
            Assert.Equal(b, Global.CurrentFolder);
            Assert.Equal(new[] { "return" }, Listed);
            // Columns run name, encoding, cipher, upload time, extension and size; 3000 bytes show
            // as 2.93 KB.
            Assert.Equal(new[] { "return", "Manual", "Twofish", "03-14-2024 02:05 PM", "doc", "2.93 KB" }, List.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text));
            // Each folder above the current one gets a breadcrumb label ending in two spaces and
            // >.
            Assert.Equal(new[] { "Accounts  >", "Tax" }, Ui.Field<FlowLayoutPanel>(form, "flowLayoutPanel1").Controls.Cast<Control>().Select(label => label.Text));

            TestData.File(b, "notes");
            // After Refresh the list also shows the file added directly to the store.
            Ui.Run(() => Ui.Click(form, "btnRefresh"));
            Assert.Equal(new[] { "return", "notes" }, Listed);
        }

        [Fact]
        public void UploadFilesWithItsChecks()
        {
            int a = TestData.Folder("Accounts", blockLength: "Manual", blockLengthValue: 8192, encryptionType: 2);
            TestData.File(a, "ledger");
            TestData.Folder("Inner", TestData.Folder("Other"));
            Open();
            OpenFileDialog dialog = Ui.Field<OpenFileDialog>(form, "openFileDialog1");
            // Sets the file dialog's result and presses Upload; exactly one message is expected
            // per attempt.
            Func<string, string> upload = path => Ui.Run(() => { dialog.FileName = path; Ui.Click(form, "ButtonUpload"); }).Single();

            // No folder is selected yet.
            Assert.StartsWith("File must be uploaded into a folder.", upload(Write("notes.txt", 10)));
            Select(Tree.Nodes[0].Nodes[0]);
            // ".env" has no name before its extension, so it counts as unnamed.
            Assert.Equal("File name required.", upload(Write(".env", 10)));
            Assert.Equal("File with zero size cannot be uploaded.", upload(Write("empty.txt", 0)));
            // ledger.txt clashes with the stored name ledger, so the extension is not part of the
            // comparison.
            Assert.Equal("Error! File name already exist.", upload(Write("ledger.txt", 10)));
            // None of the refused uploads queued anything.
            Assert.Equal(0, db.getUploadQueue("", "").Rows.Count);

            // Expanding Other does not change the selection, so the upload still goes into
            // Accounts.
            Expand(Tree.Nodes[0].Nodes[1]);
            Assert.Equal("File(s) are added to the queue successfully.", upload(Path.Combine(work, "notes.txt")));
            DataRow queued = TestData.Queued();
            // A queued upload is operation 0 and takes the target folder's settings: Manual, 8192,
            // cipher 2.
            Assert.Equal(new object[] { 0, a, Path.Combine(work, "notes.txt"), "Manual", 8192, 2, "Pending" },
                new[] { "operation", "folder_id", "source_file", "block_length", "block_length_value", "encryption_type", "status" }.Select(column => queued[column]));
        }

        [Fact]
        public void UploadAFolderInsertsItsFoldersAndQueuesItsFiles()
        {
            int a = TestData.Folder("Accounts");
            Write("Scans/a.txt", 10);
            Write("Scans/empty.txt", 0);
            Write("Scans/2024/b.txt", 10);
            Open();
            // Scans is set as the folder browser's root, and the upload below works on it.
            Ui.Field<WK.Libraries.BetterFolderBrowserNS.BetterFolderBrowser>(form, "betterFolderBrowser1").RootFolder = Path.Combine(work, "Scans");

            Select(Tree.Nodes[0].Nodes[0]);
            // Scans becomes a folder under Accounts with 2024 below it; a.txt and b.txt are queued
            // and the empty file is left out.
            Assert.Equal(new[] { "Folder added to the queue successfully." }, Ui.Run(() => Ui.Click(form, "ButtonUploadFolder")));
            int scans = Convert.ToInt32(db.GetFolders(a).Rows[0]["folder_id"]);
            Assert.Equal(new[] { "2024" }, Column(db.GetFolders(scans), "folder_name"));
            Assert.Equal(new[] { "a.txt", "b.txt" }, Column(db.getUploadQueue("", ""), "source_file").Select(Path.GetFileName).OrderBy(name => name));

            // A second upload of the same folder clashes with the Scans now under Accounts.
            Assert.Equal(new[] { "Folder name already exist within the same parent directory." }, Ui.Run(() => Ui.Click(form, "ButtonUploadFolder")));
        }

        [Fact]
        public void DownloadAFileAndAFolder()
        {
            int a = TestData.Folder("Accounts");
            int file = TestData.File(a, "ledger");
            int other = TestData.File(a, "notes");
            Open();
            Select(Tree.Nodes[0].Nodes[0]);
            Ui.Run(() =>
            {
                List.Items[0].Selected = true;
                Ui.Field<ToolStripMenuItem>(form, "iconMenuItemDownload").PerformClick();
            });
            // Downloading a file queues operation 1 into the download path with the file's cipher,
            // 1.
            Assert.Equal(new object[] { file, 1, Settings.Default.DownloadPath, 1, "Pending" }, new[] { "file_id", "operation", "source_file", "encryption_type", "status" }.Select(column => TestData.Queued()[column]));

            Select(Tree.Nodes[0].Nodes[0]);
            Ui.Run(() => Ui.Field<ToolStripMenuItem>(form, "MenuFolderDownload").PerformClick());
            // The folder download creates the download folder and queues each file of Accounts, so
            // ledger now appears twice in the queue.
            Assert.True(Directory.Exists(Settings.Default.DownloadPath));
            Assert.Equal(new[] { file, file, other }.Select(id => id.ToString()), Column(db.getUploadQueue("operation", "1"), "file_id"));
        }

        [Fact]
        public void DeleteAFileAndAFolderWithItsSubFolders()
        {
            int a = TestData.Folder("Accounts");
            int b = TestData.Folder("Tax", a);
            int c = TestData.Folder("2024", b);
            int ledger = TestData.File(a, "ledger");
            int inSubFolder = TestData.File(c, "return");
            int inFolder = TestData.File(b, "notes");
            Open();

            Select(Tree.Nodes[0].Nodes[0]);
            // Delete with nothing selected shows no message and deletes nothing.
            Assert.Empty(Ui.Run(() => Ui.Call(form, "listView1_KeyUp", List, new KeyEventArgs(Keys.Delete))));
            Assert.Equal(1, db.GetFolder(a).Rows.Count);
            Ui.Run(() => List.Items[0].Selected = true);
            // The confirm question is the only message, and the file is gone from the store and
            // the list.
            Assert.Equal(new[] { "Do you really want to delete this file?" }, Ui.Run(() => Ui.Field<ToolStripMenuItem>(form, "iconMenuDeleteFile").PerformClick()));
            Assert.Equal(0, db.GetFile(ledger).Rows.Count);
            Assert.Empty(Listed);

            Select(Expand(Tree.Nodes[0].Nodes[0]).Nodes[0]);
            Ui.Run(() => List.Items[0].Selected = true);
            // The folder delete removes Tax with 2024 below it and the files of both; Accounts is
            // left with no child folders in the store or the tree.
            Ui.Run(() => Ui.Field<ToolStripMenuItem>(form, "iconMenuItemFolderDelete").PerformClick());
            Assert.Equal(0, db.GetFile(inSubFolder).Rows.Count + db.GetFile(inFolder).Rows.Count);
            Assert.Equal(0, db.GetFolders(a).Rows.Count + db.GetFolders(b).Rows.Count);
            Assert.Equal(0, Tree.Nodes[0].Nodes[0].Nodes.Count);
        }

        [Fact]
        public void MoveByDragAndDrop()
        {
            int a = TestData.Folder("Accounts");
            int b = TestData.Folder("Tax");
            TestData.Folder("Inner", b);
            int file = TestData.File(a, "ledger");
            int second = TestData.File(a, "notes");
            db.InsertContactGroup(new ContactGroup(0, "Family", 1));
            Open();
            // One Move drag argument is reused for every direct call below.
            var move = new DragEventArgs(null, 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move);

            Select(Tree.Nodes[0].Nodes[0]);
            // Dropping a file on the tree's top node or on nothing moves nothing.
            foreach (TreeNode nowhere in new[] { Tree.Nodes[0], null })
            {
                Ui.Run(() => Ui.Call(form, "dragdropFiletoFolder", List.Items[0], nowhere, move));
            }
            // Dropping a folder on the contact group node or on nothing moves nothing either.
            foreach (TreeNode nowhere in new[] { Tree.Nodes[1].Nodes[0], null })
            {
                Ui.Run(() => Ui.Call(form, "dragdropFoldertoFolder", Tree.Nodes[0].Nodes[0], nowhere, move));
            }
            // Both files stay in Accounts, and Accounts stays at the top level (parent 0).
            Assert.Equal(new[] { a, a, 0 }, new[] { Convert.ToInt32(db.GetFile(file).Rows[0]["folder_id"]), Convert.ToInt32(db.GetFile(second).Rows[0]["folder_id"]), Convert.ToInt32(db.GetFolder(a).Rows[0]["parent_id"]) });

            // A drag that began on a tree node and passes over empty tree space keeps the window.
            Ui.Run(() =>
            {
                var node = Tree.Nodes[0].Nodes[1].Bounds;
                var empty = new System.Drawing.Point(node.X, Tree.ClientSize.Height - 2);
                var screen = Tree.PointToScreen(empty);
                Ui.Call(Tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, node.X + 2, node.Y + 2, 0));
                Ui.Call(form, "treeView1_DragOver", Tree, new DragEventArgs(null, 0, screen.X, screen.Y, DragDropEffects.Move, DragDropEffects.Move));
                Ui.Call(Tree, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, empty.X, empty.Y, 0));
            });

            Ui.Run(() =>
            {
                var point = Tree.PointToScreen(Tree.Nodes[0].Nodes[1].Bounds.Location);
                var data = new DataObject(List.Items.Cast<ListViewItem>().ToArray());
                // Dropping both list items over the Tax node moves them to Tax and empties the
                // Accounts list.
                Ui.Call(form, "treeView1_DragDrop", Tree, new DragEventArgs(data, 0, point.X + 2, point.Y + 2, DragDropEffects.Move, DragDropEffects.Move));
            });
            Assert.Equal(new[] { b, b }, new[] { file, second }.Select(id => Convert.ToInt32(db.GetFile(id).Rows[0]["folder_id"])));
            Assert.Empty(Listed);

            // Accounts dropped on Tax becomes its child beside Inner, leaving Tax alone at the top
            // of the tree.
            Ui.Run(() => Ui.Call(form, "dragdropFoldertoFolder", Tree.Nodes[0].Nodes[0], Tree.Nodes[0].Nodes[1], move));
            Assert.Equal(new[] { "Accounts", "Inner" }, Column(db.GetFolders(b), "folder_name").OrderBy(name => name));
            Assert.Equal(new[] { "Tax" }, Tree.Nodes[0].Nodes.Cast<TreeNode>().Select(node => node.Text));
        }

        [Fact]
        public void CopyAndPasteQueuesACopyWithEitherSettings()
        {
            int a = TestData.Folder("Accounts");
            // The target's settings differ from the file's Manual, 2048 and cipher 1.
            int target = TestData.Folder("Copies", blockLength: "Automatic", blockLengthValue: 0, encryptionType: 2);
            int file = TestData.File(a, "ledger");
            Open();
            Select(Tree.Nodes[0].Nodes[0]);
            Ui.Run(() =>
            {
                List.Items[0].Selected = true;
                Ui.Field<ToolStripMenuItem>(form, "MenuItemCopy").PerformClick();
            });
            // Copy keeps the file id in Global for the paste.
            Assert.Equal(file, Global.getCopyFile());

            Select(Tree.Nodes[0].Nodes[1]);
            string shown = null;
            // The paste's dialog shows the file's settings beside the folder's; Apply same queues
            // the copy with the file's own settings.
            var messages = Ui.Run(() => Ui.Field<ToolStripMenuItem>(form, "MenuItemPaste").PerformClick(), dialog =>
            {
                shown = Ui.Field<Label>(dialog, "label1").Text;
                Ui.Click(dialog, "btnApplySameEncryption");
            });
            Assert.Equal("ledger.txt (Manual - Twofish) \r\nto\r\n Copies (Automatic - Serpent)", shown);
            Assert.Equal(new[] { "Success! File added to the queue." }, messages);
            // The paste item is disabled after one paste.
            Assert.False(Ui.Field<ToolStripMenuItem>(form, "MenuItemPaste").Enabled);

            Ui.Run(() =>
            {
                // Opened directly, CopyFile still has the copied file and Copies open, and Apply
                // other takes the folder's settings.
                var copy = new CopyFile();
                copy.Show();
                Ui.Click(copy, "btnApplyOtherEncryption");
            });
            var queue = db.getUploadQueue("operation", "2");
            // Both copies are operation 2 and differ only in settings: the file's Manual, 2048 and
            // cipher 1, or Copies' Automatic, 0 and cipher 2.
            Assert.Equal(new[] { "ledger.txt|Manual|2048|1", "ledger.txt|Automatic|0|2" }, queue.Rows.Cast<DataRow>().Select(row => string.Join("|", row["source_file"], row["block_length"], row["block_length_value"], row["encryption_type"])));
            Assert.All(queue.Rows.Cast<DataRow>(), row => Assert.Equal(new[] { file, target }, new[] { row["file_id"], row["folder_id"] }.Select(Convert.ToInt32)));
        }

        [Fact]
        public void MoveFileDialogQueuesWithEitherSettings()
        {
            int a = TestData.Folder("Accounts");
            // MoveFile targets Global.CurrentFolder and moves the file held by setCopyFile.
            Global.CurrentFolder = TestData.Folder("Archive", blockLength: "Random", blockLengthValue: 0, encryptionType: 0);
            Global.setCopyFile(TestData.File(a, "ledger"));

            Ui.Run(() =>
            {
                foreach (string button in new[] { "btnApplySameEncryption", "btnApplyOtherEncryption" })
                {
                    var move = new MoveFile();
                    move.Show();
                    Assert.Equal("ledger.txt (Manual - Twofish) \r\nto\r\n Archive (Random - AES)", Ui.Field<Label>(move, "labelInfo").Text);
                    Ui.Click(move, button);
                    Assert.True(move.IsDisposed);
                }
            });
            // Like copy, a move queues operation 2: Apply same keeps Manual and cipher 1, while
            // Apply other takes Random and 0.
            Assert.Equal(new[] { "Manual|1", "Random|0" }, db.getUploadQueue("operation", "2").Rows.Cast<DataRow>().Select(row => row["block_length"] + "|" + row["encryption_type"]));
        }

        [Fact]
        public void ShareQueuesTheTickedContactsOnly()
        {
            db.InsertContactGroup(new ContactGroup(0, "Family", 1));
            TestData.Contact(7, "Ann", 1);
            TestData.Contact(8, "Bob", 1);
            int file = TestData.File(TestData.Folder("Accounts"), "ledger");
            // The existing share with Ann shows her as already selected.
            db.AddFileShare(file, 1, 7);
            Global.FileSelected = file;

            var messages = Ui.Run(() =>
            {
                var share = new ShareForm();
                share.Show();
                Assert.Equal(new[] { "Ann Roe" }, Ui.Field<FlowLayoutPanel>(share, "flowLayoutSelectedContacts").Controls.OfType<ArmorGuard.customcontrols.Contact>().Select(contact => contact.ContactName));
                // Index 1 picks the Family group, whose contacts are then listed.
                Ui.Field<ComboBox>(share, "cbContactGroup").SelectedIndex = 1;
                var contacts = Ui.Field<FlowLayoutPanel>(share, "flowLayoutContacts").Controls.Cast<ArmorGuard.customcontrols.Contact>().ToArray();
                Assert.Equal(new[] { "Ann Roe", "Bob Roe" }, contacts.Select(contact => contact.ContactName));

                // With no contact ticked, nothing is queued and the form stays open.
                Ui.Click(share, "btnShareFile");
                Assert.Equal(0, db.getUploadQueue("", "").Rows.Count);
                Assert.False(share.IsDisposed);

                // Ticking Bob queues one share, operation 3 with share_id 8; Ann's existing share
                // is not queued again.
                contacts[1].ContactSelected = true;
                Ui.Click(share, "btnShareFile");
                Assert.True(share.IsDisposed);
            });
            Assert.Equal(new[] { "File shared successfully added to the queue." }, messages);
            Assert.Equal(new object[] { file, 3, "8", "ledger", "Pending" }, new[] { "file_id", "operation", "share_id", "source_file", "status" }.Select(column => TestData.Queued()[column]));
        }

        [Fact]
        public void SharedWithMeListsTheContactsFiles()
        {
            db.InsertContactGroup(new ContactGroup(0, "Family", 1));
            TestData.Contact(7, "Ann", 1);
            int a = TestData.Folder("Accounts");
            db.AddFileShare(TestData.File(a, "theirs", customer: 7), 7, 1);
            TestData.File(a, "mine");
            Open();

            // Shared-with-me groups sit under the second root node, with each contact below its
            // group.
            TreeNode group = Tree.Nodes[1].Nodes[0];
            Assert.Equal("Family", group.Text);
            Select(group.Nodes[0]);
            Assert.Equal(new[] { "theirs" }, Listed);
            Assert.Equal("theirs - Shared by Ann Roe", List.Items[0].ToolTipText);
            // Opening a contact leaves CurrentFolder at 0, so no folder counts as open.
            Assert.Equal(0, Global.CurrentFolder);
        }

        [Fact]
        public void RenameAFolderWithItsChecks()
        {
            int a = TestData.Folder("Accounts");
            TestData.Folder("Tax");
            int inner = TestData.Folder("2024", a);
            TestData.Folder("2025", a);
            Open();
            TreeNode node = Tree.Nodes[0].Nodes[0];
            Select(node);
            // Commits one label edit and returns whether AfterLabelEdit cancelled it, together
            // with the one message shown.
            Func<string, Tuple<bool, string>> rename = label =>
            {
                bool cancelled = false;
                NodeLabelEditEventHandler after = (sender, e) => cancelled = e.CancelEdit;
                string message = Ui.Run(() =>
                {
                    Tree.AfterLabelEdit += after;
                    node.BeginEdit();
                    Tree.Controls.OfType<TextBox>().Single().Text = label;
                    // EndEdit(false) commits the text; the probe was subscribed after the window's
                    // own handler, so it reads CancelEdit as that handler left it.
                    node.EndEdit(false);
                    Tree.AfterLabelEdit -= after;
                    // Ends any edit still open without saving, so the next rename starts clean.
                    node.EndEdit(true);
                }).Single();
                return Tuple.Create(cancelled, message);
            };

            Assert.Equal(Tuple.Create(true, "Folder name required.\nThe folder name cannot be blank"), rename(""));
            // Any of @ . , ! is refused.
            Assert.Equal(Tuple.Create(true, "Invalid folder name.\nThe invalid characters are: '@','.', ',', '!'"), rename("Tax.2024"));
            // Tax exists at the top level, so Accounts cannot take its name; refused renames leave
            // the store unchanged.
            Assert.Equal(Tuple.Create(true, "Error! Folder name already exist."), rename("Tax"));
            Assert.Equal("Accounts", db.GetFolder(a).Rows[0]["folder_name"]);
            Assert.Equal(Tuple.Create(false, "Success! Folder name renamed successfully."), rename("Taxes"));
            Assert.Equal("Taxes", db.GetFolder(a).Rows[0]["folder_name"]);

            node = Expand(node).Nodes[0];
            Select(node);
            // Among the siblings under Taxes, 2025 clashes too, and CurrentFolder stays on 2024.
            Assert.Equal(Tuple.Create(true, "Error! Folder name already exist."), rename("2025"));
            Assert.Equal(inner, Global.CurrentFolder);
        }

        [Fact]
        public void GridOrListViewIsKeptInTheSettings()
        {
            TestData.Folder("Accounts");
            Open();
            // buttonGrid saves the view choice; Reload shows it was persisted.
            Ui.Run(() => Ui.Click(form, "buttonGrid"));
            Settings.Default.Reload();
            Assert.Equal("grid", Settings.Default.ViewType);
            // Closing and reopening the window shows the saved grid choice as large icons.
            Dispose();
            Open();
            Assert.Equal(View.LargeIcon, List.View);

            Ui.Run(() => Ui.Click(form, "btnList"));
            Settings.Default.Reload();
            Assert.Equal("list", Settings.Default.ViewType);
            Assert.Equal(View.Details, List.View);
        }

        [Fact]
        public void PropertiesAndReportOfTheSelection()
        {
            int a = TestData.Folder("Accounts");
            TestData.File(a, "ledger");
            Open();
            Select(Tree.Nodes[0].Nodes[0]);
            // Report with no file selected only shows an error.
            Assert.Equal(new[] { "Unable to generate report." }, Ui.Run(() => Ui.Field<ToolStripMenuItem>(form, "iconMenuReport").PerformClick()));

            string details = null;
            Ui.Run(() =>
            {
                List.Items[0].Selected = true;
                Ui.Field<ToolStripMenuItem>(form, "iconMenuProperties").PerformClick();
            }, dialog => { details = Ui.Field<Label>(dialog, "labelDetails").Text; dialog.Close(); });
            Assert.StartsWith("Name: ledger.txt\r\n", details);
        }
    }
}
