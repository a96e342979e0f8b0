/*
 * Represents one entry in a queue of file operations: which file and folder it concerns, the
 * operation and sharing codes, the source path, block and encryption settings, and its status,
 * progress and time added. The constructor takes all thirteen values positionally and stores them
 * unchanged.
 */
namespace CybeRo.Models
{
    public class FileQueue
    {
        public int UploadQueueId { get; set; }
        public int FileId { get; set; }
        public int FolderId { get; set; }
        /// <summary>
        /// Operation, ShareType and EncryptionType are bare integer codes; nothing in this class
        /// restricts their range.
        /// </summary>
        public int Operation { get; set; }
        public int ShareType { get; set; }
        public string ShareId { get; set; }
        public string SourceFile { get; set; }
        public string BlockLength { get; set; }
        public int BlockLengthValue { get; set; }
        public int EncryptionType { get; set; }
        /// <summary>
        /// Status is kept as text and DateAdded as a string, so no parsing or validation happens
        /// here.
        /// </summary>
        public string Status { get; set; }
        public int Progress { get; set; }
        public string DateAdded { get; set; }
        
        

        /// <summary>
        /// share_type and share_id feed ShareType and ShareId; argument order must match this list
        /// exactly because many neighbouring parameters share a type and would swap silently.
        /// </summary>
        public FileQueue(
            int uploadQueueId,
            int fileId,
            int folderId,
            int operation,
            int share_type,
            string share_id,
            string sourceFile,
            string blockLength,
            int blockLengthValue,
            int encryptionType,
            string status,
            int progress,
            string dateAdded
        )
        {
            this.UploadQueueId   = uploadQueueId;
            this.FileId = fileId;
            this.FolderId = folderId;
            this.Operation = operation;
            this.ShareType = share_type;
            this.ShareId = share_id;
            this.SourceFile = sourceFile;
            this.BlockLength = blockLength;
            this.BlockLengthValue = blockLengthValue;
            this.EncryptionType = encryptionType;
            this.Status = status;
            this.Progress = progress;
            this.DateAdded = dateAdded;
        }
    }
}
