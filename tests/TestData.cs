using System;
using System.Data;
using System.IO;
using CybeRo;
using CybeRo.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Rows for the tests, written through Database. Every test starts on a new database file.
    /// </summary>
    public static class TestData
    {
        public static readonly string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MelveRix", "ArmorGuard");

        public static Database Reset()
        {
            System.IO.File.Delete(Path.Combine(DataFolder, "storage", "localdb.mdf"));
            return new Database();
        }

        public static int Folder(string name, int parent = 0, string blockLength = "Manual", int blockLengthValue = 4096, int encryptionType = 0)
        {
            return new Database().InsertFolder(new Folder(0, name, blockLength, blockLengthValue, encryptionType, "", parent));
        }

        public static int File(int folder, string name, string type = "txt", int blocks = 2, int customer = 1)
        {
            var db = new Database();
            int id = db.InsertFile(new CybeRo.Models.File(name, type, 3000, "Manual", 2048, 1, "256", blocks, 2048, folder, customer, "rec" + name, 0, 0, "https://report/" + name, "2024-03-14 14:05:00", ""));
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

        public static DataRow Queued(int row = 0)
        {
            return new Database().getUploadQueue("", "").Rows[row];
        }
    }
}
