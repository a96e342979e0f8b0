/*
 * Names a contact group and records the customer id it belongs to, each value set as given by the
 * constructor.
 */
namespace CybeRo.Models
{
    public class ContactGroup
    {
        public int ContactGroupId { get; set; }
        public string ContactGroupName {get; set;}
        public int CustomerId {get; set;}

        /// <summary>
        /// The first argument fills ContactGroupId despite its name.
        /// </summary>
        public ContactGroup(int customergroupId, string contactgroupName, int customerId)
        {
            this.ContactGroupId = customergroupId;
            this.ContactGroupName = contactgroupName;
            this.CustomerId = customerId;
        }
    }
}
