/*
 * Describes one stored file: its name, type, size, how it is split into blocks, its encryption
 * settings, folder and owner, progress counters, and where its report and local path live. Every
 * value passed to the single constructor is copied straight into a property with no checks or
 * derived values, so keeping the fields consistent with each other is left to callers.
 */
namespace CybeRo.Models
{
    public class File
    {
        /// <summary>
        /// Kept as a string, unlike the integer ids around it; the constructor does not set it, so
        /// it stays null until assigned.
        /// </summary>
        public string file_id { get; set; }
        public int customer_id { get; set; }
        public string file_name { get; set; }
        public string file_type { get; set; }
        public decimal file_size { get; set; }
        /// <summary>
        /// BlockLength is text beside an integer BlockLengthValue; the constructor sets both
        /// independently, so nothing here keeps them in agreement.
        /// </summary>
        public string BlockLength { get; set; }
        public int BlockLengthValue { get; set; }
        public int EncryptionType { get; set; }
        public string encryption_bits { get; set; }
        public int no_of_blocks { get; set; }
        public int block_size { get; set; }
        public int folder_id { get; set; }
        public string a_record { get; set; }
        public int blocks_completed { get; set; }
        public int encoding_progress { get; set; }
        public string report_url { get; set; }
        public string uploaded_on { get; set; }
        /// <summary>
        /// Not among the constructor parameters, so it is null until set afterwards.
        /// </summary>
        public string accessed_on { get; set; }
        public string file_path { get; set; }

        /// <summary>
        /// Seventeen positional arguments are copied in order; Customer_id comes after Folder_id
        /// here though customer_id is declared second, so callers must follow this parameter list,
        /// not the property list.
        /// </summary>
        public File(
            string File_name,
            string File_type,
            decimal File_size,
            string blockLength,
            int blockLengthValue,
            int encryptionType,
            string Encryption_bits,
            int No_of_blocks,
            int Block_size,
            int Folder_id,
            int Customer_id,
            string A_record,
            int Blocks_completed,
            int Encoding_progress,
            string ReportUrl,
            string Uploaded_on,
            string filePath
        )
        {
            this.file_name = File_name;
            this.file_type = File_type;
            this.file_size = File_size;
            this.BlockLength = blockLength;
            this.BlockLengthValue = blockLengthValue;
            this.EncryptionType = encryptionType;
            this.encryption_bits = Encryption_bits;
            this.no_of_blocks = No_of_blocks;
            this.block_size = Block_size;
            this.folder_id = Folder_id;
            this.customer_id = Customer_id;
            this.a_record = A_record;
            this.blocks_completed = Blocks_completed;
            this.encoding_progress = Encoding_progress;
            this.report_url = ReportUrl;
            this.uploaded_on = Uploaded_on;
            this.file_path = filePath;
        }
    }
}
