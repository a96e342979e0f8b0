/*
 * Holds a folder's id, name, parent id, creation time and the block length and encryption settings
 * attached to it, all set once by the constructor and mutable afterwards.
 */
namespace CybeRo.Models
{
    public class Folder
    {
        public int FolderId { get; set; }
        public string FolderName { get; set; }
        public string BlockLength { get; set; }
        public int BlockLengthValue { get; set; }
        public int EncryptionType { get; set; }
        public string CreatedOn { get; set; }
        /// <summary>
        /// ParentId is an integer stored as given; this class has no root marker or cycle check.
        /// </summary>
        public int ParentId { get; set; }

        public Folder(
            int folderId, 
            string folderName,
            string blockLength,
            int blockLengthValue,
            int encryptionType,
            string createdOn,
            int parentId
        ){

            this.FolderId = folderId;
            this.FolderName = folderName;
            this.BlockLength = blockLength;
            this.BlockLengthValue = blockLengthValue;
            this.EncryptionType = encryptionType;
            this.CreatedOn = createdOn;
            this.ParentId = parentId;
        }
    }
}
