/*
 * Runs one end-to-end test of the background queue worker against a locally started server process
 * and the local database. SignIn starts the server and logs in, Enqueue adds a row to the upload
 * queue and returns its id, and WaitFor polls that row until it reaches a status. The test queues
 * work in order: operation 0 with a local path, then 1, 2 and 3 on the resulting file. Each step
 * reads the rows and files that the previous step left behind.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CybeRo;
using CybeRo.Models;
using Melverix;
using Newtonsoft.Json.Linq;
using Xunit;
using File = System.IO.File;

namespace Tests
{
    /// <summary>
    /// The queue worker as the program starts it, with the server stand-in behind Api: upload,
    /// then download, copy and share of the uploaded file.
    /// </summary>
    public class QueueWorkerTests
    {
        /// <summary>
        /// Blocks on the login call, parses its JSON reply and returns it whole; the test reads
        /// customer_id and token from the first element of data.
        /// </summary>
        public static JObject SignIn(string email = "jane.doe@example.com", string password = "vault-pass-1")
        {
            StorageServer.Start();
            return JObject.Parse(Api.Login(email, password).Result);
        }

        /// <summary>
        /// Polls 600 times, 100 ms apart, so about a minute. If the row does not exist, Rows[0]
        /// throws instead of waiting.
        /// </summary>
        private static DataRow WaitFor(int queueId, string status = "Complete")
        {
            for (int tries = 0; tries < 600; tries++)
            {
                DataRow row = new Database().getUploadQueue("filequeue_id", queueId.ToString()).Rows[0];
                if (row["status"].ToString() == status)
                {
                    return row;
                }
                Thread.Sleep(100);
            }
            // The worker's log.txt goes into the timeout message so a stuck job shows why.
            throw new TimeoutException("Queue row " + queueId + " not " + status + ":\n" + File.ReadAllText(Path.Combine(TestData.DataFolder, "log.txt")));
        }

        /// <summary>
        /// Returns the highest filequeue_id in the whole queue as the new row's id. That holds only
        /// while nothing else inserts a row between the add and the read.
        /// </summary>
        private static int Enqueue(Database db, int fileId, int folderId, int operation, string shareId, string source, string blockLength = "Manual", int blockLengthValue = 4096)
        {
            db.AddFileInQueue(new FileQueue(0, fileId, folderId, operation, 0, shareId, source, blockLength, blockLengthValue, 0, "Pending", 0, ""));
            return db.getUploadQueue("", "").Rows.Cast<DataRow>().Max(row => Convert.ToInt32(row["filequeue_id"]));
        }

        [Fact]
        public void UploadThenDownloadCopyAndShare()
        {
            Database db = TestData.Reset();
            JObject user = (JObject)SignIn("john.roe@example.com", "vault-pass-2")["data"][0];
            int folder = TestData.Folder("Accounts");
            int target = TestData.Folder("Copies");
            // A fresh folder per run, named by a GUID without hyphens, so earlier downloads cannot
            // satisfy the byte comparison.
            string work = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(work, "downloads"));
            byte[] bytes = new byte[10000];
            // A fixed seed of 7 makes the same 10000 bytes every run; the download check compares
            // against this array.
            new Random(7).NextBytes(bytes);
            File.WriteAllBytes(Path.Combine(work, "ledger.bin"), bytes);
            // Creates contact 1 in group 1, which the share step later uses as shareId "1" and
            // expects back as contact_id "1".
            db.InsertContactGroup(new ContactGroup(0, "Family", 1));
            TestData.Contact(1, "Jane", 1, "jane.doe@example.com");

            LvAPI worker = new LvAPI();
            worker.doTask((string)user["customer_id"], (string)user["token"]);
            try
            {
                // A job that fails and a copy of a file that is gone: the queue goes on past both.
                Enqueue(db, 0, folder, 0, "", Path.Combine(work, "missing.bin"));
                Enqueue(db, 999, target, 2, "", "gone.bin");
                // The two earlier rows are not awaited; only this upload row is.
                WaitFor(Enqueue(db, 0, folder, 0, "", Path.Combine(work, "ledger.bin")));
                DataRow file = db.GetFiles("", folder, "").Rows[0];
                int fileId = Convert.ToInt32(file["file_id"]);
                Assert.Equal(new object[] { "ledger", "bin", "3", "4096 bits", "2" }, new[] { file["file_name"], file["file_type"], file["no_of_blocks"].ToString(), file["block_size"], file["customer_id"].ToString() });
                Assert.Equal(3, db.GetBtoZRecords("", fileId).Rows.Count);
                Assert.StartsWith("https://portal.example/armorguard-report/", file["report_url"].ToString());
                Assert.True(File.Exists(Path.Combine(StorageServer.DataFolder, file["a_record"] + ".zip")));

                WaitFor(Enqueue(db, fileId, folder, 1, "", Path.Combine(work, "downloads")));
                Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(work, "downloads", "ledger.bin")));
                Assert.Equal(new[] { 2, 2, 2 }, worker.getServerStatus());

                WaitFor(Enqueue(db, fileId, target, 2, "", "ledger.bin"));
                DataRow copy = db.GetFiles("", target, "").Rows[0];
                Assert.Equal(new[] { "ledger", "2" }, new[] { copy["file_name"], copy["customer_id"] }.Select(value => value.ToString()));
                // The copy must get its own a_record, not reuse the source's.
                Assert.NotEqual(file["a_record"], copy["a_record"]);
                Assert.Equal(3, db.GetBtoZRecords("", Convert.ToInt32(copy["file_id"])).Rows.Count);

                WaitFor(Enqueue(db, fileId, 0, 3, "1", "ledger"));
                Assert.Equal(new[] { "1" }, db.GetSharedWithContacts(fileId).Rows.Cast<DataRow>().Select(row => row["contact_id"].ToString()));
                // Customer 2 is the signed-in user, as the uploaded file's customer_id shows, and
                // contact 1 is the receiver.
                Assert.Contains("sender 2 receiver 1", StorageServer.Read("notifications.log"));
                Assert.Contains(JObject.Parse(Api.getSyncData("1").Result)["data"], record => (string)record["Parent_a_record"] == file["a_record"].ToString());
            }
            finally
            {
                worker.disconnectLabview();
                // Sets the worker's private _isProcessing field by reflection. If that field is
                // renamed, GetField returns null and this line throws NullReferenceException
                // inside finally.
                typeof(LvAPI).GetField("_isProcessing", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(worker, false);
                Thread.Sleep(500);
            }
        }
    }
}
