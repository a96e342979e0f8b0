/*
 * Plain data holder tying a named record and its block size to a file id; the constructor fills
 * every field except btoz_id, which stays 0.
 */
namespace CybeRo.Models
{
    public class BtoZRecords
    {
        public int btoz_id { get; set; }
        public int file_id { get; set; }
        public string record_name { get; set; }
        public int block_size { get; set; }

        public BtoZRecords(int File_id, string Record_name, int Block_size)
        {
            this.file_id = File_id;
            this.record_name = Record_name;
            this.block_size = Block_size;
        }
    }
}
