/*
 * Serves JSON endpoints for shops and posts: registering a shop, finding shops near a coordinate,
 * listing all shops, adding a post, and listing the posts of the shops a consumer subscribes to.
 * Actions read inputs from Request by key, work through the DalmelixEntities context in the se
 * field, and answer with JsonRequestBehavior.AllowGet. The context is released in Dispose. MyShop,
 * declared here, is the plain shop copy that this controller and RetailerController return.
 */
using Dalmelix.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;

namespace Dalmelix.Controllers
{
    public class ShopsController : Controller
    {
        /// <summary>
        /// Shared by all actions of one controller instance.
        /// </summary>
        DalmelixEntities se = new DalmelixEntities();
        consumer c = new consumer();
        retailer r = new retailer();
        shop sh = new shop();
        /// <summary>
        /// addPost fills this field instead of creating a new post, so the field instance is the
        /// entity added to the context.
        /// </summary>
        post po = new post();
        

        public ActionResult Index()
        {
            return View();
        }


        /// <summary>
        /// Adds the shop to the context first, then looks up the retailer. SaveChanges runs only if
        /// retailer_id names an existing retailer; otherwise nothing is written and { data = false
        /// } is returned. Coordinates are stored as the raw request strings, and s_date is not set
        /// here.
        /// </summary>
        public ActionResult addShop()
        {
            var shop = new shop();
            shop.s_name          = Request["name"];
            shop.s_retailerId    = Convert.ToInt32(Request["retailer_id"]);
            shop.s_latitude      = Request["latitude"];
            shop.s_longitude     = Request["longitude"];
            shop.s_branchName    = Request["branch_name"];
            shop.s_branchAdress  = Request["branch_adress"];
            shop.s_branchLocation= Request["branch_location"];

            // DbSet.Add returns the entity it was given, so sh is the new shop.
            sh = se.shops.Add(shop);
            retailer r = se.retailers.Find(shop.s_retailerId);

            if (sh != null && r != null)
            {
                se.SaveChanges();
                var result = new { data = true };
                return Json(result, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var result = new { data = false };
                return Json(result, JsonRequestBehavior.AllowGet);
            }

        }

        /// <summary>
        /// Returns shops whose stored latitude and longitude each lie within 0.12 of the given
        /// point. This is a square box in raw coordinate units, not a distance. Example: for a
        /// query at (31.50, 74.30), a shop at (31.58, 74.41) differs by 0.08 and 0.11 and is
        /// included, while one at (31.63, 74.30) differs by 0.13 in latitude and is not.
        /// </summary>
        public ActionResult getShopByLocation()
        {
            float latitude = (float)Convert.ToDouble(Request["latitude"]);
            float longitude = (float)Convert.ToDouble(Request["longitude"]);

            IQueryable<shop> shoplist = se.shops;
            List<MyShop> nearShops = new List<MyShop>();
            double latDiff, lonDiff;
            foreach (shop item1 in shoplist)
            {
                // Each shop's stored string is parsed the same way, so a null coordinate counts as
                // 0 and non-numeric text throws.
                latDiff = Convert.ToDouble(item1.s_latitude) - latitude;
                lonDiff = Convert.ToDouble(item1.s_longitude) - longitude;

                // These two steps take absolute values, so shops on either side of the point pass
                // the same test.
                if (latDiff < 0) { latDiff = latDiff * -1; }
                if (lonDiff < 0) { lonDiff = lonDiff * -1; }

                if (latDiff < 0.12 && lonDiff < 0.12)
                {
                    MyShop sh = new MyShop();
                    sh.Id = item1.Id;
                    sh.s_name = item1.s_name;
                    sh.s_retailerId = item1.s_retailerId;
                    sh.s_branchName = item1.s_branchName;
                    sh.s_branchAdress = item1.s_branchAdress;
                    sh.s_branchLocation = item1.s_branchLocation;
                    sh.s_date = item1.s_date;
                    sh.s_latitude = item1.s_latitude;
                    sh.s_longitude = item1.s_longitude;

                    nearShops.Add(sh);
                }
            }

            // When no shop falls inside the box, the reply is { result = "shop not find " }
            // instead of an empty array.
            if (nearShops != null && nearShops.Count != 0)
            {
                return Json(nearShops, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var finalResult = new
                {
                    result = "shop not find ",
                };

                return Json(finalResult, JsonRequestBehavior.AllowGet);
            }

        }

        // to add post
        public ActionResult addPost()
        {
            {
                // Copies request fields into the po field. p_date and p_expore_date stay as raw
                // strings.
                po.p_id = Request["p_id"];
                po.s_name = Request["s_name"];
                po.p_title = Request["p_title"];
                po.p_description = Request["p_description"];
                po.p_store_id = Convert.ToInt32(Request["p_store_id"]);
                po.p_retailer_id = Convert.ToInt32(Request["p_retailer_id"]);
                po.p_date = Request["p_date"];
                po.p_expore_date = Request["p_expore_date"];
                po.image = Request["image"];
            }

            // The post is added before the checks. SaveChanges runs only when p_store_id names a
            // store, p_retailer_id a retailer and s_name a shop; on any miss nothing is written
            // and { result = false } is returned.
            post added = se.posts.Add(po);
            store s = se.stores.Find(po.p_store_id);
            retailer r = se.retailers.Find(po.p_retailer_id);
            shop shp = se.shops.Where(x => x.s_name.Equals(po.s_name)).FirstOrDefault();

            if (added != null && r != null && s != null  && shp != null)
            {
                // shop_id comes from the first shop matching s_name and is set before SaveChanges,
                // so it goes into the insert.
                po.shop_id = shp.Id;
                se.SaveChanges();
                var Result = new
                {
                    result = true,
                };
                return Json(Result, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var Result = new
                {
                    result = false,
                };
                return Json(Result, JsonRequestBehavior.AllowGet);
            }

        }

        /// <summary>
        /// Copies every shop into MyShop and returns the whole list, which is an empty array when
        /// there are no shops.
        /// </summary>
        public ActionResult getShops()
        {
            List<MyShop> shoplist1 = new List<MyShop>();

            List<shop> shoplist = se.shops.ToList();
            
            for(int i=0;i<shoplist.Count;i++)
            {
                MyShop sh = new MyShop();
                    sh.Id = shoplist[i].Id;
                    sh.s_name = shoplist[i].s_name;
                    sh.s_retailerId = shoplist[i].s_retailerId;
                    sh.s_branchName = shoplist[i].s_branchName;
                    sh.s_branchAdress = shoplist[i].s_branchAdress;
                    sh.s_branchLocation = shoplist[i].s_branchLocation;
                    sh.s_latitude = shoplist[i].s_latitude;
                    sh.s_longitude = shoplist[i].s_longitude;
                    sh.s_date = shoplist[i].s_date;

            shoplist1.Add(sh);
            }
            

            if(shoplist1!=null)
            {
                return Json(shoplist1, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json("No data of shops", JsonRequestBehavior.AllowGet);
            }

        }

        /// <summary>
        /// Gathers the posts of every shop the consumer subscribes to. The shope_id of each
        /// subscription of consumerId is collected, then posts with that shop_id are copied in
        /// subscription order. Example: subscriptions to shops 3 and 8 give the posts of shop 3,
        /// then those of shop 8, and a shop subscribed twice repeats its posts. The reply is empty
        /// when there are no subscriptions.
        /// </summary>
        public ActionResult getPosts()
        {
            int consumerId = Convert.ToInt32(Request["consumerId"]);
            List<int> list = new List<int>();
            { 
                var subscription = se.subcriptions.Where(x => x.sub_consumer_id == consumerId);
                foreach (var item in subscription)
                {
                    // Convert.ToInt32 turns a null shope_id into 0.
                    list.Add(Convert.ToInt32(item.shope_id));
                }
            }

            List<post> postlist2 = new List<post>();
            for (int i = 0; i < list.Count; i++)
            {
                var shopId = list[i];
                var postlist = se.posts.Where(x => x.shop_id == shopId);
                foreach (post item in postlist)
                {
                    // Fresh post instances that are not attached to the context carry the copied
                    // columns into the reply.
                    post pst = new post();
                    pst.Id = item.Id;
                    pst.p_id = item.p_id;
                    pst.p_title = item.p_title;
                    pst.p_description = item.p_description;
                    pst.p_store_id = item.p_store_id;
                    pst.p_retailer_id = item.p_retailer_id;
                    pst.p_date = item.p_date;
                    pst.p_expore_date = item.p_expore_date;
                    pst.s_name = item.s_name;
                    pst.shop_id = item.shop_id;

                    pst.image = item.image;
                    postlist2.Add(pst);
                }
            }

             return Json(postlist2, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Releases the shared context together with the controller, but only on the disposing
        /// path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) { se.Dispose(); }
            base.Dispose(disposing);
        }
       
    }

    /// <summary>
    /// Plain shop copy used for JSON replies. Coordinates stay strings as stored, and s_retailerId
    /// is nullable.
    /// </summary>
    public class MyShop
    {
        public int Id { get; set; }
        public string s_name { get; set; }
        public string s_latitude { get; set; }
        public string s_longitude { get; set; }
        public int? s_retailerId { get; set; }
        public string s_branchName { get; set; }
        public string s_branchAdress { get; set; }
        public string s_branchLocation { get; set; }
        public string s_date { get; set; }
    }

}
