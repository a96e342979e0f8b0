/*
 * Drives the Database class directly against a store that TestData.Reset rebuilds for every test,
 * since xUnit makes a new instance per test. Folders and files are seeded through TestData
 * helpers. The queries are then checked for hierarchy (children, breadcrumbs, ancestor chains,
 * subtree totals), recency lists, name clashes, soft delete and restore, sharing between contacts,
 * block-size grouping and the queue's status changes. The Column helper turns one result column
 * into strings, so expectations are written as plain string arrays in row order.
 */
using System;
using System.Data;
using System.Linq;
using CybeRo;
using CybeRo.Models;
using Xunit;

namespace Tests
{
    public class DatabaseTests
    {
        private readonly Database db = TestData.Reset();

        /// <summary>
        /// ToString on every cell makes numbers and DBNull compare as text; a folder id 3 becomes
        /// "3".
        /// </summary>
        private static string[] Column(DataTable dt, string column)
        {
            return dt.Rows.Cast<DataRow>().Select(row => row[column].ToString()).ToArray();
        }

        [Fact]
        public void Folders_InsertListRecentAndValidateName()
        {
            // The createdOn dates are chosen so the recent list below has a known order.
            int a = TestData.Folder("Accounts", createdOn: "2023-12-01 09:00:00");
            int b = TestData.Folder("Tax", a, createdOn: "2024-01-05 09:00:00");
            TestData.Folder("2024", b, createdOn: "2022-05-05 09:00:00");

            // GetFolders without an id lists only the top level; with an id it lists only that
            // folder's direct children.
            Assert.Equal(new[] { "Accounts" }, Column(db.GetFolders(), "folder_name"));
            Assert.Equal(new[] { "Tax" }, Column(db.GetFolders(a), "folder_name"));
            foreach (string date in new[] { "2024-02-10", "2023-11-30", "2024-03-01" })
            {
                TestData.Folder(date, b, createdOn: date + " 09:00:00");
            }
            // The recent list spans folders of every parent, newest first; "2024", created in
            // 2022, is not among the five rows returned.
            Assert.Equal(new[] { "2024-03-01", "2024-02-10", "Tax", "Accounts", "2023-11-30" }, Column(db.GetFolders(b, "recent"), "folder_name"));
            // created_on comes back formatted as month-day-year with a 12-hour clock.
            Assert.Matches(@"^\d\d-\d\d-\d{4} \d\d:\d\d [AP]M$", db.GetFolder(a).Rows[0]["created_on"].ToString());
            // ValidateFolderName finds a clash only among children of the given parent, so Tax
            // clashes under a but not at the top level (0).
            Assert.Equal(1, db.ValidateFolderName(a, "Tax").Rows.Count);
            Assert.Equal(0, db.ValidateFolderName(0, "Tax").Rows.Count);

            // Deleting b alone takes it out of both the clash check and GetFolder.
            db.DeleteAllSubFilesnFolders(b.ToString());
            Assert.Equal(0, db.ValidateFolderName(a, "Tax").Rows.Count);
            Assert.Equal(0, db.GetFolder(b).Rows.Count);
        }

        [Fact]
        public void Folders_RenameBreadcrumbsAndTargetPath()
        {
            int a = TestData.Folder("Accounts");
            int b = TestData.Folder("Tax", a);
            int c = TestData.Folder("2024", b);
            db.renameFolder(b, "Taxes");

            // Breadcrumbs run from the top folder down to c and already show the new name.
            Assert.Equal(new[] { "Accounts", "Taxes", "2024" }, Column(db.GetBreadcrumbs(c), "folder_name"));
            Assert.Equal("Accounts > Taxes > 2024", db.getQueueTargetPath(c));
            // An unknown id yields an empty path rather than an error.
            Assert.Equal("", db.getQueueTargetPath(999));
        }

        [Fact]
        public void Folders_MoveSubFoldersFoldersAboveAndTotals()
        {
            int a = TestData.Folder("Accounts");
            int b = TestData.Folder("Tax", a);
            int c = TestData.Folder("2024", b);
            TestData.File(a, "ledger", blocks: 2);
            TestData.File(c, "return", blocks: 3);

            // GetAllSubFolders includes a itself and every descendant; the row order is not relied
            // on, so the ids are sorted numerically.
            Assert.Equal(new[] { a, b, c }.Select(id => id.ToString()), Column(db.GetAllSubFolders(a), "folder_id").OrderBy(id => int.Parse(id)));
            DataRow above = db.GetAllUnderTreeFolders(c).Rows[0];
            // For c the chain runs up to the top and is listed top first as "a,b,c", with
            // totalfolders counting the three.
            Assert.Equal(a + "," + b + "," + c, above["folders"]);
            Assert.Equal(3, Convert.ToInt32(above["totalfolders"]));
            DataRow totals = db.GetAllUnderTreeFoldersFiles(above["folders"].ToString()).Rows[0];
            // Totals cover the listed folders: ledger with 2 sub-blocks and return with 3 give 2
            // files, 5 sub-blocks and 2 × 3000 = 6000 bytes.
            Assert.Equal(new[] { 2, 5, 6000 }, new[] { "total_files", "total_subblocks", "total_file_size" }.Select(col => Convert.ToInt32(totals[col])));
            // b holds no file itself, so its size is 0 even though c below it holds one.
            Assert.Equal(0, Convert.ToInt32(db.GetAllUnderTreeFoldersFiles(b.ToString()).Rows[0]["total_file_size"]));
            // An unknown folder still returns a row, with a DBNull chain, while an empty id list
            // throws FormatException.
            Assert.Equal(DBNull.Value, db.GetAllUnderTreeFolders(999).Rows[0]["folders"]);
            Assert.Throws<FormatException>(() => db.GetAllUnderTreeFoldersFiles(""));

            // moveFolder answers 1 and reparents c under a, which shortens c's chain to "a,c".
            Assert.Equal(1, db.moveFolder(c, a));
            Assert.Equal(new[] { "Tax", "2024" }, Column(db.GetFolders(a), "folder_name"));
            Assert.Equal(a + "," + c, db.GetAllUnderTreeFolders(c).Rows[0]["folders"]);
        }

        [Fact]
        public void Folders_SoftDeleteOfASubtree()
        {
            int a = TestData.Folder("Accounts");
            int b = TestData.Folder("Tax", a);
            int file = TestData.File(b, "return");

            // The id list may carry a space after the comma; deleting the subtree hides the file,
            // which then shows among the deleted files.
            db.DeleteAllSubFilesnFolders(a + ", " + b);

            Assert.Equal(0, db.GetFolders().Rows.Count);
            Assert.Equal(0, db.GetFile(file).Rows.Count);
            Assert.Equal(new[] { file.ToString() }, Column(db.getDeletedFiles(), "file_id"));
        }

        [Fact]
        public void Files_InsertGetListRecentAndValidateName()
        {
            int folder = TestData.Folder("Accounts");
            int file = TestData.File(folder, "ledger", "xlsx", blocks: 3);
            TestData.File(folder, "notes");

            DataRow row = db.GetFile(file).Rows[0];
            Assert.Equal("ledger", row["file_name"]);
            // uploaded_on is formatted like created_on; TestData's default upload time shows as
            // 03-14-2024 02:05 PM.
            Assert.Equal("03-14-2024 02:05 PM", row["uploaded_on"]);
            // Each of the three blocks has a record named after the file with its index.
            Assert.Equal(new[] { "ledger_0", "ledger_1", "ledger_2" }, Column(db.GetBtoZRecords("", file), "record_name"));
            Assert.Equal(new[] { "ledger", "notes" }, Column(db.GetFiles("", folder, ""), "file_name"));
            foreach (string date in new[] { "2023-12-31", "2024-11-02", "2022-01-01", "2024-03-20" })
            {
                // These go into folder + 1, so only the recent list, which spans folders, sees
                // them.
                TestData.File(folder + 1, date, uploadedOn: date + " 09:00:00");
            }
            DataTable recent = db.GetFiles("", 0, "recent");
            // Newest upload first; the 2022 file is not among the five rows, and the two files
            // with the default date tie in the middle.
            Assert.Equal(new[] { "11-02-2024 09:00 AM", "03-20-2024 09:00 AM", "03-14-2024 02:05 PM", "03-14-2024 02:05 PM", "12-31-2023 09:00 AM" }, Column(recent, "uploaded_on"));
            // block_size comes back as text with a bits suffix.
            Assert.Equal("2048 bits", recent.Rows[0]["block_size"]);
            Assert.Equal(1, db.ValidateFileName(folder, "ledger").Rows.Count);
            // Name clashes are checked per folder.
            Assert.Equal(0, db.ValidateFileName(folder + 1, "ledger").Rows.Count);
        }

        [Fact]
        public void Files_MoveDeleteRestoreWithItsFoldersAndDeletePermanently()
        {
            int a = TestData.Folder("Accounts");
            int b = TestData.Folder("Tax", a);
            int other = TestData.Folder("Other");
            int file = TestData.File(a, "return");

            // moveFile answers 1 and reparents the file to b.
            Assert.Equal(1, db.moveFile(file, b));
            Assert.Equal(b, Convert.ToInt32(db.GetFile(file).Rows[0]["folder_id"]));

            db.DeleteAllSubFilesnFolders(a + "," + b + "," + other);
            // Restoring the file brings back Accounts and Tax, the folders it sits in, but not
            // Other.
            db.RestoreFile(file.ToString());
            Assert.Equal(1, db.GetFile(file).Rows.Count);
            Assert.Equal(new[] { "Accounts" }, Column(db.GetFolders(), "folder_name"));
            Assert.Equal(new[] { "Tax" }, Column(db.GetFolders(a), "folder_name"));

            // DeleteFile only hides the file; DeleteFilePermanentaly also removes it from the
            // deleted list.
            db.DeleteFile(file);
            Assert.Equal(0, db.GetFile(file).Rows.Count);
            db.DeleteFilePermanentaly(file.ToString());
            Assert.Equal(0, db.getDeletedFiles().Rows.Count);
        }

        [Fact]
        public void Files_ByContactSharedAndStarred()
        {
            // The first group insert answers 0 (see ContactsGroupsAndFileShares), so the group
            // used here is 1.
            int group = db.InsertContactGroup(new ContactGroup(0, "Family", 1)) + 1;
            TestData.Contact(7, "Ann", group);
            int folder = TestData.Folder("Accounts");
            int mine = TestData.File(folder, "mine");
            int theirs = TestData.File(folder, "theirs", customer: 7);
            // AddFileShare takes file, sharer and recipient: theirs goes from 7 to user 1, and
            // mine goes from 1 to 7.
            db.AddFileShare(theirs, 7, 1);
            db.AddFileShare(mine, 1, 7);

            // "with_me" lists files that contact 7 shared with the user, with the sharer's full
            // name; an empty mode lists the user's files shared with 7.
            DataTable withMe = db.GetFilesByContact("", 7, "with_me");
            Assert.Equal(new[] { "theirs" }, Column(withMe, "file_name"));
            Assert.Equal("Ann Roe", withMe.Rows[0]["name"]);
            Assert.Equal(new[] { "mine" }, Column(db.GetFilesByContact("", 7, ""), "file_name"));
            // file_size is formatted as the stored 3000 with a kb suffix.
            Assert.Equal("3000 kb", db.GetShared("").Rows[0]["file_size"]);
            Assert.Equal(0, db.GetStarred("").Rows.Count);
        }

        [Fact]
        public void Files_BlockSizeGroupsAndTheirSubBlocks()
        {
            int folder = TestData.Folder("Accounts");
            int small = TestData.File(folder, "small", blocks: 2);
            int large = db.InsertFile(new File("large", "bin", 9000, "Manual", 4096, 0, "256", 1, 4096, folder, 1, "recL", 0, 0, "", "2024-03-14 14:05:00", ""));
            db.InsertBtoZRecords(new BtoZRecords(large, "large_0", 4096));
            int deleted = TestData.File(folder, "gone", blocks: 1);
            db.DeleteFile(deleted);

            // These are the distinct block sizes of live files: TestData's 2048 and the large
            // file's 4096.
            Assert.Equal(new[] { "2048", "4096" }, Column(db.GetFileEncryptionBitsGroup(), "block_size"));
            DataTable blocks = db.GetFileEncryptionBitsGroupSubBlocks(2048);
            // The deleted file also uses 2048, but its block is left out; each row carries the
            // owning file's a_record.
            Assert.Equal(new[] { "small_0", "small_1" }, Column(blocks, "record_name"));
            Assert.Equal("recsmall", blocks.Rows[0]["a_record"]);
        }

        [Fact]
        public void Queue_AddNextUpdateCancelAndReset()
        {
            int folder = TestData.Folder("Accounts");
            int file = TestData.File(folder, "ledger", customer: 3);
            // An operation 1 row with a destination path; AddFileInQueue answers 0.
            Assert.Equal(0, db.AddFileInQueue(new FileQueue(0, file, folder, 1, 0, "", "/tmp/dl", "Manual", 2048, 0, "Pending", 0, "")));
            db.AddFileInQueue(new FileQueue(0, 0, folder, 0, 0, "", "/tmp/a.txt", "Automatic", 0, 0, "Pending", 0, ""));

            // The next task is the first queued row, joined with its file's owner, customer 3.
            DataRow next = db.getNextTaskFromQueue().Rows[0];
            Assert.Equal(file, Convert.ToInt32(next["file_id"]));
            Assert.Equal(3, Convert.ToInt32(next["customer_id"]));
            int id = Convert.ToInt32(next["filequeue_id"]);

            db.UpdateFileInQueue(id, "Downloading", 40).Wait();
            // An empty status keeps Downloading while progress moves to 60.
            db.UpdateFileInQueue(id, "", 60).Wait();
            DataRow current = db.GetCurrentTask().Rows[0];
            Assert.Equal(new object[] { "Downloading", 60, "ledger" }, new[] { current["status"], current["progress"], current["file_name"] });
            // Once the first task is in progress, the next task is the row after it.
            Assert.Equal(id + 1, Convert.ToInt32(db.getNextTaskFromQueue().Rows[0]["filequeue_id"]));
            // getUploadQueue filters by a column and a quoted, comma-separated list of values;
            // empty arguments list every row.
            Assert.Single(db.getUploadQueue("status", "'Pending','Encoding'").Rows);
            Assert.Equal(2, db.getUploadQueue("", "").Rows.Count);

            // Only the pending row is cancelled; the one in progress keeps its status.
            db.CancelFilesInQueue("Cancelled");
            Assert.Equal(new[] { "Downloading", "Cancelled" }, Column(db.getUploadQueue("", ""), "status"));

            // The in-progress task goes back to Pending with its progress cleared, while the
            // cancelled row stays cancelled.
            db.updateQueueAnyInprogress();
            Assert.Equal(new[] { "Pending", "Cancelled" }, Column(db.getUploadQueue("", ""), "status"));
            Assert.Equal("0", TestData.Queued()["progress"].ToString());
        }

        [Fact]
        public void Queue_EveryFileOfSomeFolders()
        {
            int a = TestData.Folder("Accounts");
            int b = TestData.Folder("Tax", a);
            TestData.File(a, "ledger");
            TestData.File(b, "return");
            TestData.File(TestData.Folder("Other"), "other");

            // Files of the listed folders are queued, each as operation 1 into the given download
            // folder; the file in Other is left out.
            db.QueueAllSubFiles(a + "," + b, "/tmp/downloads");

            DataTable queue = db.getUploadQueue("", "");
            Assert.Equal(2, queue.Rows.Count);
            Assert.All(queue.Rows.Cast<DataRow>(), row => Assert.Equal(new object[] { 1, "/tmp/downloads", "Pending", "Manual" }, new[] { row["operation"], row["source_file"], row["status"], row["block_length"] }));
        }

        [Fact]
        public void ContactsGroupsAndFileShares()
        {
            // The first group insert answers 0.
            Assert.Equal(0, db.InsertContactGroup(new ContactGroup(0, "Family", 1)));
            db.InsertContactGroup(new ContactGroup(0, "Work", 1));
            Assert.Equal(1, db.ValidateContactGroupName("Work").Rows.Count);
            Assert.Equal(new[] { "Family", "Work" }, Column(db.GetContactGroups(), "contact_group_name"));

            // TestData.Contact answers the id it was given; contact names come back with the
            // surname Roe.
            Assert.Equal(7, TestData.Contact(7, "Ann", 1));
            TestData.Contact(8, "Bob", 2);
            Assert.Equal(1, db.ValidateContactExist("Bob@example.com").Rows.Count);
            // GetContacts filters by group when given one and lists all contacts otherwise.
            Assert.Equal(new[] { "Ann Roe" }, Column(db.GetContacts(1), "contact_name"));
            Assert.Equal(new[] { "Ann Roe", "Bob Roe" }, Column(db.GetContacts(), "contact_name"));
            db.DeleteContact(8);
            Assert.Equal(new[] { "Ann Roe" }, Column(db.GetContacts(), "contact_name"));

            // Sharing file 5 from user 1 to contact 7 lists 7 for that file; clearFileSharesFirst
            // then drops every share of the file.
            db.AddFileShare(5, 1, 7);
            Assert.Equal(new[] { "7" }, Column(db.GetSharedWithContacts(5), "contact_id"));
            db.clearFileSharesFirst("5");
            Assert.Equal(0, db.GetSharedWithContacts(5).Rows.Count);
        }

        [Fact]
        public void BlockLengthsOfferedForNewFolders()
        {
            // Eleven powers of two from 1024 to 1048576 in ascending order; FormFolder's size list
            // has the same count.
            Assert.Equal(new[] { 1024, 2048, 4096, 8192, 16384, 32768, 65536, 131072, 262144, 524288, 1048576 },
                db.GetBlockLengths().Rows.Cast<DataRow>().Select(row => Convert.ToInt32(row["block_length"])));
        }
    }
}
