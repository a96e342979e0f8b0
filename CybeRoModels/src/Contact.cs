/*
 * Holds one contact's names, email, token, numeric status and creation time as a mutable object;
 * every value comes in through the single constructor and is stored unchanged.
 */
namespace CybeRo.Models
{
    public class Contact
    {
        public int ContactId {get; set;}
        public string Firstname {get; set;}
        public string Lastname {get; set;}
        public string Email {get; set;}
        public string Token { get; set; }
        public int Status { get; set; }
        public string CreatedAt { get; set; }
    
        /// <summary>
        /// Arguments arrive with status before token, the reverse of the property order above, so
        /// positional callers must follow this list.
        /// </summary>
        public Contact(int contact_id, string firstname, string lastname, string email, int status, string token, string createdAt)
        {
            this.ContactId = contact_id;
            this.Firstname = firstname;
            this.Lastname = lastname;
            this.Email = email;
            this.Status = status;
            this.Token = token;
            this.CreatedAt = createdAt;
        }
    }
}
