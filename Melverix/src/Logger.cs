using System;
using System.IO;

namespace Melverix
{
    /// <summary>
    /// Appends time-stamped lines to log.txt in the program's data folder, beside the database.
    /// </summary>
    public class Logger
    {
        private static readonly object fileLock = new object();
        private static readonly string logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MelveRix", "ArmorGuard");

        public void WriteLog(string message)
        {
            lock (fileLock)
            {
                Directory.CreateDirectory(logFolder);
                File.AppendAllText(Path.Combine(logFolder, "log.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
        }
    }
}
