/*
 * Two text properties, a name and a last update time, with only the default constructor.
 */
namespace CybeRo.Models
{
    public class Subblock
    {
        public string subblock_name { get; set; }
        public string last_updated { get; set; }
    }
}
