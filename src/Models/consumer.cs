/*
 * Consumer entity that holds contact and login fields and a collection of subscriptions.
 */
namespace Dalmelix.Models
{
    using System.Collections.Generic;
    
    public class consumer
    {
        public consumer()
        {
            // Starts the collection empty, so a new consumer can take subscriptions without a null
            // check.
            this.subcriptions = new HashSet<subcription>();
        }
    
        public int Id { get; set; }
        public string name { get; set; }
        public string address { get; set; }
        public string ph_number { get; set; }
        public string user_name { get; set; }
        public string password { get; set; }
        public string re_password { get; set; }
    
        public virtual ICollection<subcription> subcriptions { get; set; }
    }
}
