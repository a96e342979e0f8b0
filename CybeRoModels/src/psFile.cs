/*
 * Bundles textual data for one file: owner id, its record fields, file name, client and server
 * times, a key, sharing and users fields, parent record, size, URL, path and block size. The
 * constructor takes all seventeen values and assigns each to the same-named property.
 */
namespace CybeRo.Models
{
    public class psFile
    {
        public string customer_id { get; set; }
        public string a_record { get; set; }
        public string brecords { get; set; }
        public string b_z_records { get; set; }
        public string filename { get; set; }
        public string time_client { get; set; }
        public string time_server { get; set; }
        public string key_A { get; set; }
        public string shared { get; set; }
        public string Parent_a_record { get; set; }
        public string file_info { get; set; }
        /// <summary>
        /// Size and block size are strings here, unlike the numeric file_size and block_size in
        /// File, so any conversion is left to callers.
        /// </summary>
        public string File_size { get; set; }
        public string Url { get; set; }
        public string file_path { get; set; }
        /// <summary>
        /// filequeue_id is the only non-string value.
        /// </summary>
        public int filequeue_id { get; set; }
        public string block_size { get; set; }
        public string users { get; set; }

        /// <summary>
        /// Parameter names mirror property names, so each assignment needs this. to reach the
        /// property rather than the parameter.
        /// </summary>
        public psFile(string customer_id, string a_record, string brecords, string b_z_records,
        string filename, string time_client, string time_server, string key_A, string shared, string Parent_a_record, string file_info
        , string File_size, string Url, string file_path
        , int filequeue_id
        , string block_size
        , string users
        )
        {
            this.customer_id = customer_id;
            this.a_record = a_record;
            this.brecords = brecords;
            this.b_z_records = b_z_records;
            this.filename = filename;
            this.time_client = time_client;
            this.time_server = time_server;
            this.key_A = key_A;
            this.shared = shared;
            this.Parent_a_record = Parent_a_record;
            this.file_info = file_info;
            this.File_size = File_size;
            this.Url = Url;
            this.file_path = file_path;
            this.filequeue_id = filequeue_id;
            this.block_size = block_size;
            this.users = users;
        }
    }
}
