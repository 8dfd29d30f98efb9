/*
 * Subscription row that points to a consumer, a store and a shop through three nullable keys, so
 * any of these may be unset.
 */
namespace Dalmelix.Models
{
    using System;
    
    public class subcription
    {
        public int Id { get; set; }
        public Nullable<int> sub_consumer_id { get; set; }
        public Nullable<int> sub_store_id { get; set; }
        public Nullable<int> shope_id { get; set; }
    
        public virtual consumer consumer { get; set; }
        public virtual store store { get; set; }
        public virtual shop shop { get; set; }
    }
}
