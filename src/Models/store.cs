/*
 * Store entity with identifying and address fields plus collections of posts and subscriptions.
 */
namespace Dalmelix.Models
{
    using System.Collections.Generic;
    
    public class store
    {
        public store()
        {
            // Both collections start as empty HashSets, so a new store can take children without a
            // null check.
            this.posts = new HashSet<post>();
            this.subcriptions = new HashSet<subcription>();
        }
    
        public int Id { get; set; }
        public string s_id { get; set; }
        public string s_name { get; set; }
        public string s_address { get; set; }
        public string s_manager { get; set; }
        public string creation_date { get; set; }
    
        public virtual ICollection<post> posts { get; set; }
        public virtual ICollection<subcription> subcriptions { get; set; }
    }
}
