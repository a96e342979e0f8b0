/*
 * Builds rows for tests through Database, plus one direct SQLite update that Database does not
 * offer. The assembly attribute turns off parallel test runs, because every test shares one
 * database file under DataFolder and one server. Reset deletes that file, and each helper then
 * opens its own Database.
 */
using System;
using System.Data;
using System.IO;
using CybeRo;
using CybeRo.Models;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Rows for the tests, written through Database. Every test starts on a new database file.
    /// </summary>
    public static class TestData
    {
        /// <summary>
        /// The storage folder below it holds localdb.mdf, which Reset and Folder use by path.
        /// </summary>
        public static readonly string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MelveRix", "ArmorGuard");

        public static Database Reset()
        {
            // File.Delete does not throw when the file is absent, so Reset works on a first run
            // too.
            System.IO.File.Delete(Path.Combine(DataFolder, "storage", "localdb.mdf"));
            return new Database();
        }

        /// <summary>
        /// Database writes a folder's created_on as now; createdOn, when given, is set afterwards.
        /// </summary>
        public static int Folder(string name, int parent = 0, string blockLength = "Manual", int blockLengthValue = 4096, int encryptionType = 0, string createdOn = null)
        {
            int id = new Database().InsertFolder(new Folder(0, name, blockLength, blockLengthValue, encryptionType, "", parent));
            if (createdOn != null)
            {
                // Writes created_on straight into the SQLite file after the insert, with
                // parameters, for the folder id that InsertFolder returned.
                using (var connection = new SqliteConnection("Data Source=" + Path.Combine(DataFolder, "storage", "localdb.mdf")))
                {
                    connection.Open();
                    var command = new SqliteCommand("UPDATE folder SET created_on = @created_on WHERE folder_id = @folder_id", connection);
                    command.Parameters.AddWithValue("@created_on", createdOn);
                    command.Parameters.AddWithValue("@folder_id", id);
                    command.ExecuteNonQuery();
                }
            }
            return id;
        }

        public static int File(int folder, string name, string type = "txt", int blocks = 2, int customer = 1, string uploadedOn = "2024-03-14 14:05:00")
        {
            var db = new Database();
            int id = db.InsertFile(new CybeRo.Models.File(name, type, 3000, "Manual", 2048, 1, "256", blocks, 2048, folder, customer, "rec" + name, 0, 0, "https://report/" + name, uploadedOn, ""));
            // Adds one block row per block, named name_index; name "a" with 2 blocks gives "a_0"
            // and "a_1".
            for (int i = 0; i < blocks; i++)
            {
                db.InsertBtoZRecords(new BtoZRecords(id, name + "_" + i, 2048));
            }
            return id;
        }

        public static int Contact(int id, string firstname, int group, string email = null)
        {
            return new Database().InsertContact(new Contact(id, firstname, "Roe", email ?? firstname + "@example.com", 0, "token", ""), group, "1");
        }

        /// <summary>
        /// Index into the whole queue in query order, with no filter.
        /// </summary>
        public static DataRow Queued(int row = 0)
        {
            return new Database().getUploadQueue("", "").Rows[row];
        }
    }
}
