/*
 * Post entity whose nullable p_store_id and p_retailer_id sit beside store and retailer navigation
 * properties.
 */
namespace Dalmelix.Models
{
    using System;
    
    public class post
    {
        public int Id { get; set; }
        public string p_id { get; set; }
        public string p_title { get; set; }
        public string p_description { get; set; }
        public Nullable<int> p_store_id { get; set; }
        public Nullable<int> p_retailer_id { get; set; }
        /// <summary>
        /// Dates are plain strings, so sorting or comparing them follows text order, not calendar
        /// order.
        /// </summary>
        public string p_date { get; set; }
        public string p_expore_date { get; set; }
        public string s_name { get; set; }
        public Nullable<int> shop_id { get; set; }
        public string image { get; set; }
    
        public virtual retailer retailer { get; set; }
        public virtual store store { get; set; }
    }
}
