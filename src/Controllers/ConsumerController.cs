/*
 * Serves consumer-facing JSON actions: login, password replacement, sign-up, listing and deleting
 * consumers, subscribing a consumer to a shop, reading one subscription and gathering offers
 * (posts) from subscribed shops. Inputs come from Request values, and ids are parsed with
 * Convert.ToInt32, so a missing id reads as 0. All actions share one DalmelixEntities context held
 * in a field and disposed with the controller, while the c field is reused to hold the consumer
 * that was looked up. Misses are mostly answered with JSON false values rather than HTTP error
 * statuses.
 */
using Dalmelix.Models;
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Dalmelix.Controllers
{
    public class ConsumerController : Controller
    {
        // GET: Consumer
        DalmelixEntities se = new DalmelixEntities();
        consumer c = new consumer();
        retailer r = new retailer();
        shop sh = new shop();
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult Consumerlogin()
        {
            
            // The query below reads c.password and c.user_name from the field, so both request
            // values must be stored on c first; EF evaluates them when FirstOrDefault runs, before
            // c is replaced by the result (null when nothing matches).
            c.user_name = Request["user_name"];
            c.password = Request["password"];
            c = se.consumers.Where(x => x.password.Equals(c.password) && x.user_name.Equals(c.user_name)).FirstOrDefault();
            if (c != null)
            {
                // The profile is returned without password fields.
                var data = new
                {
                    Id = c.Id,
                    Name = c.name,
                    Address = c.address,
                    ph_number = c.ph_number,
                    user_name = c.user_name

                };
                return Json(data, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var result = new
                {
                    Data = false
                };
                return Json(result, JsonRequestBehavior.AllowGet);
            }
        }

        public ActionResult ForgetPassword()
        {
            
            string user_name = Request["user_name"];
            // The consumer is found by user name only; password and re_password are then both set
            // to the same request value so the pair stays equal.
            c = se.consumers.Where(x => x.user_name.Equals(user_name)).FirstOrDefault();
            if (c != null)
            {
                c.password = Request["password"];
                c.re_password = Request["password"];
                se.consumers.AddOrUpdate(c);
                se.SaveChanges();
                var data = new
                {
                    Id = c.Id,
                    Name = c.name,
                    Address = c.address,
                    ph_number = c.ph_number,
                    user_name = c.user_name

                };
                return Json(data, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var result = new
                {
                    Data = false
                };
                return Json(result, JsonRequestBehavior.AllowGet);
            }
        }


        /// <summary>
        /// Returns a bare true or false rather than the Data wrapper. A row is added only when
        /// password equals re_password and no consumer already has the user name. For example, "a1"
        /// and "a1" with a new user name gives true, while a mismatch or an existing name gives
        /// false.
        /// </summary>
        public ActionResult ConsumerSignUp()
        {
            
            string name = Request["name"];
            string address = Request["address"];
            string ph_number = Request["ph_number"];
            string user_name = Request["user_name"];
            string password = Request["password"];
            string re_password = Request["re_password"];
            bool passwordsMatch = password == re_password;

            // This local c shadows the field of the same name, so sign-up leaves the field
            // untouched.
            consumer c = new consumer();
            c.name = name;
            c.address = address;
            c.ph_number = ph_number;
            c.user_name = user_name;
            c.password = password;
            c.re_password = re_password;
            // The lookup only decides whether the new row is inserted; the existing consumer is
            // not changed.
            consumer currentuser = se.consumers.Where(x => x.user_name == user_name).FirstOrDefault();
            if (c != null)
            {
                if (passwordsMatch && currentuser == null)
                {
                    se.consumers.Add(c);
                    se.SaveChanges();
                    return Json(true, JsonRequestBehavior.AllowGet);
                }
            }

            return Json(false, JsonRequestBehavior.AllowGet);
        }


        public ActionResult getConsumers()
        {
            
            // Only id, name, phone, user name and address are copied, so password and re_password
            // are null in the JSON; an empty table gives an empty array.
            List<consumer> consumerList = se.consumers.ToList();
            List<consumer> visibleData = new List<consumer>();
            for (int i = 0; i < consumerList.Count; i++)
            {
                consumer cd = new consumer();
                cd.Id = consumerList[i].Id;
                cd.name = consumerList[i].name;
                cd.ph_number = consumerList[i].ph_number;
                cd.user_name = consumerList[i].user_name;
                cd.address = consumerList[i].address;
                visibleData.Add(cd);
            }
            if (visibleData != null)
            {
                return Json(visibleData.ToList(), JsonRequestBehavior.AllowGet);
            }
            else
            {
                var result = new
                {
                    Data = "No consumer found"
                };
                return Json(result, JsonRequestBehavior.AllowGet);
            }
        }
        public ActionResult DeleteConsumer()
        {
            
            // A missing consumer_id converts to 0, and Find returns null for an id with no row,
            // which yields Data = false.
            int consumerid = Convert.ToInt32(Request["consumer_id"]);
            c = se.consumers.Find(consumerid);
            if (c != null)
            {
                se.consumers.Remove(c);
                se.SaveChanges();
               
                var result = new
                {
                    Data = true
                };
                return Json(result, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var result = new
                {
                    Data = false
                };
                return Json(result, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Both ids must name existing rows. Each call adds a new subscription row, even when the
        /// same consumer and shop pair is already subscribed.
        /// </summary>
        public ActionResult addSubscription() {
            
            int consumerId = Convert.ToInt32(Request["consumerId"]);
            int storeId = Convert.ToInt32(Request["storeId"]);
            consumer consumer = se.consumers.Where(x => x.Id.Equals(consumerId)).FirstOrDefault();
            shop shop = se.shops.Where(x => x.Id.Equals(storeId)).FirstOrDefault();
            if (consumer != null && shop != null) {
                subcription sub = new subcription();
                sub.sub_consumer_id = consumerId;
                sub.sub_store_id = 1;
                // The shop's id goes into shope_id, which getSubscription and getOffers read to
                // reach the shop.
                sub.shope_id = storeId;
                se.subcriptions.Add(sub);
                se.SaveChanges();
                var result = new
                {
                    Data = true
                };
                return Json(result, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var result = new
                {
                    Data = false
                };
                return Json(result, JsonRequestBehavior.AllowGet);
            }
        }

        public ActionResult getSubscription()
        {

            int consumerId = Convert.ToInt32(Request["consumerId"]);
            int shopId = Convert.ToInt32(Request["shopId"]);
            shop currentShop;
            // A shopId of 0, which is also what a missing parameter converts to, matches the
            // consumer's first subscription to any shop. A non-zero shopId limits the match to
            // that shop, so consumer 7 with shopId 3 finds only a subscription to shop 3.
            subcription sub = se.subcriptions.Where(x => x.sub_consumer_id == consumerId && (shopId == 0 || x.shope_id == shopId)).FirstOrDefault();
            if (sub != null)
            {
                // A subscription whose shope_id has no shop row gets the same Data = false reply
                // as no subscription.
                currentShop = se.shops.Where(x => x.Id == sub.shope_id).FirstOrDefault();
                if (currentShop != null)
                {
                    var result = new
                    {
                        shop_name = currentShop.s_name,
                        shop_date = currentShop.s_date
                    };
                    return Json(result, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    var result = new
                    {
                        Data = false
                    };
                    return Json(result, JsonRequestBehavior.AllowGet);
                }

            }
            else
            {
                var result = new
                {
                    Data = false
                };
                return Json(result, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Loads every subscription and post into memory, collects the shop ids this consumer
        /// subscribes to, then emits each post whose shop_id is in that list.
        /// </summary>
        public ActionResult getOffers()
        {
            
            int consumerId = Convert.ToInt32(Request["consumerId"]);
            List<subcription> subscriptions = se.subcriptions.ToList();
            List<post> posts = se.posts.ToList();
            List<int> shop_idList = new List<int>();
            for (int i = 0; i < subscriptions.Count; i++) {
                int? id = subscriptions[i].sub_consumer_id;
                // id is nullable, and Equals against the boxed consumerId is true only when id has
                // a value equal to it, so rows with a null sub_consumer_id are skipped.
                if (id.Equals(consumerId)) {
                    // Every matching subscription must carry a shope_id, because .Value throws
                    // InvalidOperationException on null.
                    shop_idList.Add(subscriptions[i].shope_id.Value);
                }
            }
            List<MyPost> currentPostList = new List<MyPost>();
            // Posts come out grouped in subscription order. Subscriptions to shops 3 then 5, with
            // posts p1 (shop 5), p2 (shop 3) and p3 (shop 5), give p2, p1, p3; a shop subscribed
            // twice has its posts repeated.
            for (int i = 0; i < shop_idList.Count; i++) {
                for (int j = 0; j < posts.Count; j++) {
                    int? x = posts[j].shop_id;
                    if (x.Equals(shop_idList[i])) {
                        MyPost currentPost = new MyPost();
                        currentPost.p_id = posts[j].p_id;
                        currentPost.p_title = posts[j].p_title;
                        currentPost.p_description = posts[j].p_description;
                        currentPost.p_store_id = posts[j].p_store_id;
                        currentPost.p_retailer_id = posts[j].p_retailer_id;
                        currentPost.p_date = posts[j].p_date;
                        currentPost.p_expore_date = posts[j].p_expore_date;
                        currentPost.s_name = posts[j].s_name;
                        currentPost.Id = posts[j].Id;
                        // Value cannot throw here, because the Equals match above already required
                        // shop_id to have a value.
                        currentPost.shop_id = posts[j].shop_id.Value;
                        // The entity's image column is exposed under the name p_image.
                        currentPost.p_image = posts[j].image;
                        currentPostList.Add(currentPost);
                    }

                }
            }
            if (currentPostList != null)
            {
                return Json(currentPostList.ToList(), JsonRequestBehavior.AllowGet);
            }
            else
            {
                var result = new
                {
                    Data = "No data for offers by "
                };

                return Json(result, JsonRequestBehavior.AllowGet);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the shared context when MVC disposes the controller.
            if (disposing) { se.Dispose(); }
            base.Dispose(disposing);
        }

    }
}
