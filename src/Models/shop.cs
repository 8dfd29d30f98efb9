/*
 * Shop entity for a branch, with address and location fields, an optional retailer and a set of
 * subscriptions.
 */
namespace Dalmelix.Models
{
    using System;
    using System.Collections.Generic;
    
    public class shop
    {
        public shop()
        {
            // Starts empty, so a new shop can take subscriptions without a null check.
            this.subcriptions = new HashSet<subcription>();
        }
    
        public int Id { get; set; }
        public string s_name { get; set; }
        public Nullable<int> s_retailerId { get; set; }
        public string s_branchName { get; set; }
        public string s_branchAdress { get; set; }
        public string s_branchLocation { get; set; }
        public string s_date { get; set; }
        /// <summary>
        /// Coordinates are text, so any numeric use must parse them, and a malformed value fails to
        /// parse.
        /// </summary>
        public string s_latitude { get; set; }
        public string s_longitude { get; set; }
    
        public virtual retailer retailer { get; set; }
        public virtual ICollection<subcription> subcriptions { get; set; }
    }
}
