/*
 * Plain data shapes that copy the scalar fields of the post, note and retailer entities and leave
 * out their navigation properties. MyPost differs from post in two places: its image field is
 * named p_image, and its shop_id is a non-nullable int.
 */
using Dalmelix.Models;
using System.Web;
using System.Web.Mvc;
using System.Web.Http;

namespace Dalmelix.Controllers
{
    public class MyPost
    {
        public int Id { get; set; }
        public string p_id { get; set; }
        public string p_title { get; set; }
        public string p_description { get; set; }
        public int? p_store_id { get; set; }
        public int? p_retailer_id { get; set; }
        public string p_date { get; set; }
        public string p_expore_date { get; set; }
        public string s_name { get; set; }
        /// <summary>
        /// Unlike post.shop_id, this is not nullable, so a post with no shop_id needs a default
        /// value before it fits here.
        /// </summary>
        public int shop_id { get; set; }
        public string p_image { get; set; }
        

    }
    public class MyNote
    {
        public int Id { get; set; }
        public string subject { get; set; }
        public string message { get; set; }
    }
    public class MyRetailer
    {
        public int Id { get; set; }
        public string name { get; set; }
        public string r_name { get; set; }
        public string r_address { get; set; }
        public string r_ph_number { get; set; }
        public string r_user_name { get; set; }
        public string r_password { get; set; }
        public string r_re_password { get; set; }

    }
}
