/*
 * Retailer entity with contact and login fields that owns collections of posts, shops and notes.
 */
namespace Dalmelix.Models
{
    using System.Collections.Generic;
    
    public class retailer
    {
        public retailer()
        {
            // Each collection starts as an empty HashSet, so a new retailer can take children
            // before it is saved.
            this.posts = new HashSet<post>();
            this.shops = new HashSet<shop>();
            this.notes = new HashSet<note>();
        }
    
        public int Id { get; set; }
        public string name { get; set; }
        public string r_name { get; set; }
        public string r_address { get; set; }
        public string r_ph_number { get; set; }
        public string r_user_name { get; set; }
        public string r_password { get; set; }
        public string r_re_password { get; set; }
    
        /// <summary>
        /// Virtual, so Entity Framework can replace it with a proxy that loads the retailer's posts
        /// when first accessed.
        /// </summary>
        public virtual ICollection<post> posts { get; set; }
        public virtual ICollection<shop> shops { get; set; }
        public virtual ICollection<note> notes { get; set; }
    }
}
