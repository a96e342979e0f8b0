/*
 * Pairs a numeric status id with its name; both are set by the constructor and stay mutable.
 */
namespace CybeRo.Models
{
    public class QueueStatues
    {
        public int statusId { get; set; }
        public string Name { get; set; }

        public QueueStatues(int status_id, string status_name)
        {
            this.statusId = status_id;
            this.Name = status_name;
        }
    }
}
