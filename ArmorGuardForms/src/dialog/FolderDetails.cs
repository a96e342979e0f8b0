using CybeRo;
using System;
using System.Data;

namespace ArmorGuard.Forms.dialog
{
    /// <summary>
    /// Properties of the folder Global.FolderSelected, read-only, in FileDetails' layout, with the
    /// totals of the files in the folders that Database.GetAllUnderTreeFolders lists for it.
    /// </summary>
    public class FolderDetails : FileDetails
    {
        public FolderDetails()
        {
            this.label3.Text = "Folder Properties";
        }

        protected override string Details()
        {
            Database db = new Database();
            DataRow folder = db.GetFolder(Global.FolderSelected).Rows[0];
            string folders = db.GetAllUnderTreeFolders(Global.FolderSelected).Rows[0]["folders"].ToString();
            DataRow totals = db.GetAllUnderTreeFoldersFiles(folders).Rows[0];
            return string.Format("Name: {0}\r\nCreated on: {1}\r\nEncoding: {2} {3}\r\nEncryption: {4}\r\nFiles: {5}\r\nSub-blocks: {6}\r\nSize: {7}",
                folder["folder_name"], folder["created_on"], folder["block_length"], folder["block_length_value"],
                Global.getCipherType(Convert.ToInt32(folder["encryption_type"])), totals["total_files"], totals["total_subblocks"],
                CommonFunctions.FileSizeFormat(Convert.ToInt64(totals["total_file_size"])));
        }
    }
}
