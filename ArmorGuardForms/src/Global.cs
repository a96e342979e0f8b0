using System.Collections.Generic;
using System.IO;
using ArmorGuard.Properties;
using CybeRo;
using Newtonsoft.Json.Linq;

namespace ArmorGuard
{
    /// <summary>
    /// The state the windows share: the open folder and its encoding settings, the selection, the
    /// copied file, the progress of the running job and the signed-in user.
    /// </summary>
    public static class Global
    {
        /// <summary>The encryption types by number, as the new-folder dialog offers them.</summary>
        public static readonly string[] CipherTypes = { "AES", "Twofish", "Serpent" };

        public static int CurrentFolder;
        public static string CurrentFolderBlockLength;
        public static int CurrentFolderBlockLengthValue;
        public static byte CurrentFolderEncryptionType;
        public static int FileSelected;
        public static int FolderSelected;
        public static int FileProgress;
        public static int FileProgressTotalBlocks;
        public static int FileProgressBlocksCompleted;
        public static string loaderType;
        public static List<string> savedExpansionState = new List<string>();

        /// <summary>The signed-in user's record as the portal answered it; the start sets it.</summary>
        public static JObject CurrentUser = new JObject();

        private static int copyFile;

        public static int getCopyFile()
        {
            return copyFile;
        }

        public static void setCopyFile(int fileId)
        {
            copyFile = fileId;
        }

        public static string getCipherType(int encryptionType)
        {
            return CipherTypes[encryptionType];
        }

        public static void moveFile(int from, int to)
        {
            new Database().moveFile(from, to);
        }

        public static void moveFolder(int from, int to)
        {
            new Database().moveFolder(from, to);
        }

        public static string getDownloadPath()
        {
            return Settings.Default.DownloadPath;
        }

        public static void createDownloadFolder()
        {
            Directory.CreateDirectory(getDownloadPath());
        }

        public static string getCurrentUserField(string name)
        {
            return (string)CurrentUser[name];
        }
    }
}
