/*
 * Serves JSON endpoints for retailer accounts and for their shops, posts and notes, reading inputs
 * from Request by key rather than from action parameters. The actions query the DalmelixEntities
 * context held in the se field and copy entity rows into plain objects such as MyRetailer, MyShop,
 * MyPost and shoplist. They return those objects with JsonRequestBehavior.AllowGet, so plain GET
 * requests are answered. Writes go through the same context and reach the database only at
 * SaveChanges. Failure is reported in the response body, usually as result = false or a text
 * message, and not through an HTTP status.
 */
using Dalmelix.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data.Entity.Migrations;

namespace Dalmelix.Controllers
{
    public class RetailerController : Controller
    {
        /// <summary>
        /// One context per controller instance, shared by every action below and released in
        /// Dispose.
        /// </summary>
        DalmelixEntities se = new DalmelixEntities();
        consumer c = new consumer();
        /// <summary>
        /// retailerLogin, ForgetPassword and deleteRetailer overwrite this field with the row they
        /// look up before reading it.
        /// </summary>
        retailer r = new retailer();
        shop sh = new shop();

        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Finds the first retailer whose r_password and r_user_name both equal the posted values,
        /// compared with exact string Equals. A match returns that account's public fields, and
        /// anything else returns { result = false }.
        /// </summary>
        public ActionResult retailerLogin()
        {
            var uname = Request["user_name"];
            var pwd = Request["password"];

            
                r = se.retailers.Where(x => x.r_password.Equals(pwd) && x.r_user_name.Equals(uname)).FirstOrDefault();

                if (r != null)
                {
                    // The password columns are left out of the reply. Note the naming: rname
                    // carries the name column, while name carries r_name.
                    var Result = new
                    {
                        retailerId = r.Id,
                        rname = r.name,
                        name = r.r_name,
                        address = r.r_address,
                        ph_number = r.r_ph_number,
                        user_name = r.r_user_name,
                    };

                return Json(Result, JsonRequestBehavior.AllowGet);

                }
                else
                {
                    var finalResult = new
                    {
                        result = false,
                    };
                    return Json(finalResult, JsonRequestBehavior.AllowGet);

                }
            
            

        }

        /// <summary>
        /// Resets a password by user name alone. The first retailer with a matching r_user_name
        /// gets both r_password and r_re_password set to the posted password, so the two columns
        /// stay equal as retailerSignUp requires at creation. An unknown user name returns { result
        /// = false }.
        /// </summary>
        public ActionResult ForgetPassword()
        {

            var uname = Request["user_name"];
            var pwd = Request["password"];

            r = se.retailers.Where(x => x.r_user_name.Equals(uname)).FirstOrDefault();

            if (r != null)
           {
                r.r_password = pwd;
                r.r_re_password = pwd;
                // With no identifier expression, AddOrUpdate matches on the entity key, so the row
                // already loaded is updated rather than inserted; SaveChanges then writes it.
                se.retailers.AddOrUpdate(r);
                se.SaveChanges();

              // Same shape as the login reply, now showing the updated account.
              var Result = new
                {
                    retailerId = r.Id,
                    rname = r.name,
                    name = r.r_name,
                    address = r.r_address,
                    ph_number = r.r_ph_number,
                    user_name = r.r_user_name

                };

                return Json(Result, JsonRequestBehavior.AllowGet);
            }
          else
           {
                var finalResult = new
                {
                    result = false,
                };

                return Json(finalResult, JsonRequestBehavior.AllowGet);
            }

        }

        /// <summary>
        /// Creates a retailer only when password equals re_password and no existing row has the
        /// same r_user_name. It returns bare true on insert and bare false otherwise. Example:
        /// password "a1" and re_password "a1" with an unused user name adds the row and returns
        /// true; the same input with a taken name returns false and saves nothing.
        /// </summary>
        public ActionResult retailerSignUp()
        {
            var name = Request["name"];
            var address = Request["address"];
            var ph_number = Request["ph_number"];
            var user_name = Request["user_name"];
            var password = Request["password"];
            var re_password = Request["re_password"];
            // String == compares ordinally, and two nulls compare equal, so a request missing both
            // password fields counts as matching.
            bool passwordsMatch = password == re_password;

            // This local r shadows the controller field, so signup leaves the field untouched.
            retailer r = new retailer();
            r.r_name = name;
            r.r_address = address;
            r.r_ph_number = ph_number;
            r.r_user_name = user_name;
            r.r_password = password;
            r.r_re_password = re_password;

            // The duplicate check on user name runs as a query before the insert.
            retailer r2 = se.retailers.Where(x => x.r_user_name == user_name).FirstOrDefault();

            if (r != null)
            {
                if (passwordsMatch && (r2 == null))
                {
                    se.retailers.Add(r);
                    se.SaveChanges();
                    return Json(true, JsonRequestBehavior.AllowGet);

                }
            }

            return Json(false, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Removes the retailer whose key equals retailer_id and answers { result = true }, or {
        /// result = false } when no row has that key.
        /// </summary>
        public ActionResult deleteRetailer()
        {
            // Convert.ToInt32 turns a missing parameter (null) into 0 and throws FormatException
            // for non-numeric text. Every id read this way below behaves the same.
            int rid = Convert.ToInt32(Request["retailer_id"]);

            // Find searches the entities the context already tracks before querying the database
            // by primary key.
            r = se.retailers.Find(rid);

            if (r != null)
            {
                se.retailers.Remove(r);
                se.SaveChanges();
                var Result = new
                {
                    result = true
                };

                return Json(Result, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var finalResult = new
                {
                    result = false
                };

                return Json(finalResult, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Loads every retailer row and copies it into MyRetailer without the password columns,
        /// then returns the list as a JSON array, which is empty when there are no retailers.
        /// </summary>
        public ActionResult getAllRetailers()
        {
            List<retailer> rt = se.retailers.ToList();

            List<MyRetailer> retlist = new List<MyRetailer>();

            for (int i = 0; i < rt.Count; i++)
            {
                MyRetailer ret = new MyRetailer();
                ret.Id = rt[i].Id;
                ret.name = rt[i].name;
                ret.r_name = rt[i].r_name;
                ret.r_address = rt[i].r_address;
                ret.r_ph_number = rt[i].r_ph_number;
                ret.r_user_name = rt[i].r_user_name;

                retlist.Add(ret);
            }

            if (retlist != null)
            {

                return Json(retlist.ToList(), JsonRequestBehavior.AllowGet);
            }
            else
            {
                var finalResult = new
                {
                    result = "retailer not found"
                };

                return Json(finalResult, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Counts posts per shop name across all retailers, pairing each shop's s_name with the
        /// number of posts whose s_name equals it. Example: shops A and B with posts named A, A and
        /// C give [{A,2},{B,0}]; the C post is not counted because no shop carries that name. Two
        /// shops sharing a name each appear with the same count.
        /// </summary>
        public ActionResult getRetailers()
        {
            var p = se.posts.ToList();
            var s = se.shops.ToList();


            List<string> st = new List<string>();
            List<shoplist> shoplist = new List<shoplist>();



            // The shop names are collected first, in shop order, and they fix the order of the
            // reply.
            for (int i = 0; i < s.Count; i++)
            {
                st.Add(s[i].s_name);
            }


            for (int j = 0; j < st.Count; j++)
            {
                int count = 0;
                string shopName = st[j];

                for (int k = 0; k < p.Count; k++)
                {
                    Console.WriteLine();
                    // A post whose s_name is null throws here, because Equals is called on it.
                    if (p[k].s_name.Equals(st[j]))
                    {
                        count++;
                        shopName = st[j];
                    }
                }

                // One entry is added per shop, including shops with no posts, which get count 0.
                shoplist.Add(new shoplist { shop_name = shopName, s_count = count });
            }



            return Json(shoplist, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Performs the same count as getRetailers but narrowed to one retailer. Only shops whose
        /// s_retailerId equals retailer_id are listed, and only posts whose p_retailer_id also
        /// equals it are counted. Example: retailer 5 owns shop A, and posts exist for (A, retailer
        /// 5) and (A, retailer 7); the reply is [{A,1}].
        /// </summary>
        public ActionResult getRetailers_byId()
        {
            // This retailer instance only carries the requested id and is never added to the
            // context.
            var retailer = new retailer();
            retailer.Id = Convert.ToInt32(Request["retailer_id"]);

            var p = se.posts.ToList();
            var s = se.shops.ToList();


            List<string> st = new List<string>();
            List<shoplist> shoplist = new List<shoplist>();



            for (int i = 0; i < s.Count; i++)
            {
                int id = retailer.Id;
                if (id.Equals(s[i].s_retailerId))
                {
                    st.Add(s[i].s_name);
                }
            }


            for (int j = 0; j < st.Count; j++)
            {
                int count = 0;
                string shopName = st[j];

                for (int k = 0; k < p.Count; k++)
                {
                    Console.WriteLine();
                    if (retailer.Id.Equals(p[k].p_retailer_id) && p[k].s_name.Equals(st[j]))
                    {
                        count++;
                        shopName = st[j];
                    }
                }

                shoplist.Add(new shoplist { shop_name = shopName, s_count = count });
            }



            return Json(shoplist, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns every shop owned by retailerId under the key post, as { post = [...] }.
        /// Filtering happens in memory after all shops are loaded.
        /// </summary>
        public ActionResult getShopByRetailerId()
        {
            int retailerId = Convert.ToInt32(Request["retailerId"]);

            List<MyShop> shoplist2 = new List<MyShop>();
            List<shop> shoplist = se.shops.ToList();

            for (int i = 0; i < shoplist.Count; i++)
            {
                if (shoplist[i].s_retailerId.Equals(retailerId))
                {
                    MyShop sh = new MyShop();
                    sh.Id = shoplist[i].Id;
                    sh.s_name = shoplist[i].s_name;
                    sh.s_retailerId = shoplist[i].s_retailerId;
                    sh.s_branchName = shoplist[i].s_branchName;
                    sh.s_branchAdress = shoplist[i].s_branchAdress;
                    sh.s_branchLocation = shoplist[i].s_branchLocation;
                    sh.s_date = shoplist[i].s_date;
                    sh.s_latitude = shoplist[i].s_latitude;
                    sh.s_longitude = shoplist[i].s_longitude;

                    shoplist2.Add(sh);
                }
            }

            // An empty list yields { result = "NOT FOUND" }, so an unknown id and a retailer
            // without shops get the same reply.
            if (shoplist2 != null && shoplist2.Count != 0)
            {
                var Result = new
                {
                    post = shoplist2.ToList(),
                };

                return Json(Result, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var finalResult = new
                {
                    result = "NOT FOUND",
                };

                return Json(finalResult, JsonRequestBehavior.AllowGet);
            }
        }


        /// <summary>
        /// Builds one flat list of RetailerList entries for a retailer: one per shop, then one per
        /// post, then one per note, then one for the retailer's own details. Each entry fills only
        /// one of its four members, and the rest stay as empty default objects, so a client tells
        /// the kinds apart by which member holds data. Example: 2 shops, 1 post, no notes and an
        /// existing retailer give 4 entries.
        /// </summary>
        public ActionResult getRetailerById()
        {
            int retId = Convert.ToInt32(Request["retailerId"]);

            // shoplist and allpost are queries that run when the foreach loops enumerate them.
            // Notes and retailers are loaded whole and filtered in memory further down.
            var shoplist = se.shops.Where(x => x.s_retailerId == retId);

            IQueryable<post> allpost = se.posts.Where(x => x.p_retailer_id == retId);

            List<retailer> wholeretailerlist = se.retailers.ToList();
            List<note> notelist = se.notes.ToList();

            List<MyPost> postlist2 = new List<MyPost>();

            List<RetailerList> retList = new List<RetailerList>();
            RetailerList ret;

            foreach (var item in shoplist)
            {
                ret = new RetailerList();
                MyShop sh = new MyShop();
                sh.Id = item.Id;
                sh.s_name = item.s_name;
                sh.s_retailerId = item.s_retailerId;
                sh.s_branchName = item.s_branchName;
                sh.s_branchAdress = item.s_branchAdress;
                sh.s_branchLocation = item.s_branchLocation;
                sh.s_date = item.s_date;
                sh.s_latitude = item.s_latitude;
                sh.s_longitude = item.s_longitude;

                ret.myShops = sh;
               
                retList.Add(ret);

            }

            foreach (var item in allpost)
            {
                ret = new RetailerList();

                MyPost po = new MyPost();
                po.Id = item.Id;
                po.p_id = item.p_id;
                po.p_title = item.p_title;
                po.p_description = item.p_description;
                po.p_store_id = item.p_store_id;
                po.p_retailer_id = item.p_retailer_id;
                po.p_date = item.p_date;
                po.p_expore_date = item.p_expore_date;
                po.s_name = item.s_name;
                // A null shop_id becomes 0 in the copy.
                po.shop_id = item.shop_id.GetValueOrDefault();
                po.p_image = item.image;

                ret.myPost = po;
               
                retList.Add(ret);

                postlist2.Add(po);
            }

            {
                for (int i = 0; i < notelist.Count; i++)
                {
                    if (notelist[i].retailerId.Equals(retId))
                    {
                        var note = new MyNote();
                        ret = new RetailerList();
                        note.Id = notelist[i].Id;
                        note.subject = notelist[i].subject;
                        note.message = notelist[i].message;
                        ret.myNotes = note;
                        
                        retList.Add(ret);
                    }
                }
            }
            
            {
                // A single MyRetailer is reused, and every row whose Id equals retId adds an entry
                // pointing to it.
                var retailersDetail = new MyRetailer();
                for (int i = 0; i < wholeretailerlist.Count; i++)
                {
                    if (wholeretailerlist[i].Id != retId) continue;
                    ret = new RetailerList();
                    retailersDetail.Id = wholeretailerlist[i].Id;
                    retailersDetail.name = wholeretailerlist[i].name;
                    retailersDetail.r_name = wholeretailerlist[i].r_name;
                    retailersDetail.r_address = wholeretailerlist[i].r_address;
                    retailersDetail.r_ph_number = wholeretailerlist[i].r_ph_number;
                    retailersDetail.r_user_name = wholeretailerlist[i].r_user_name;

                    ret.myRetailers = retailersDetail;

                    retList.Add(ret);
                }
            }
   
            // For an id with no shops, posts, notes or retailer row, the reply is an empty JSON
            // array.
            if (postlist2 != null)
            {
                return Json(retList, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json("No retailer Exist", JsonRequestBehavior.AllowGet);
            }

        }

        /// <summary>
        /// Loads all posts, keeps those whose p_retailer_id equals retailerId, and copies them to
        /// MyPost, turning a null shop_id into 0. It returns { post = [...] }, or { result = "NOT
        /// FOUND" } when none match.
        /// </summary>
        public ActionResult GetPostByRetailerId()
        {
            int retailerId = Convert.ToInt32(Request["retailerId"]);

            List<MyPost> postlist2 = new List<MyPost>();
            List<post> postlist = se.posts.ToList();

            for (int i = 0; i < postlist.Count; i++)
            {
                if (postlist[i].p_retailer_id.Equals(retailerId))
                {
                    MyPost po = new MyPost();
                    po.Id = postlist[i].Id;
                    po.p_id = postlist[i].p_id;
                    po.p_title = postlist[i].p_title;
                    po.p_description = postlist[i].p_description;
                    po.p_store_id = postlist[i].p_store_id;
                    po.p_retailer_id = postlist[i].p_retailer_id;
                    po.p_date = postlist[i].p_date;
                    po.p_expore_date = postlist[i].p_expore_date;
                    po.s_name = postlist[i].s_name;
                    po.shop_id = postlist[i].shop_id.GetValueOrDefault();
                    po.p_image = postlist[i].image;

                    postlist2.Add(po);

                }
            }

            if (postlist2 != null && postlist2.Count != 0)
            {
                var Result = new
                {
                    post = postlist2.ToList(),
                };

                return Json(Result, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var finalResult = new
                {
                    result = "NOT FOUND",
                };

                return Json(finalResult, JsonRequestBehavior.AllowGet);
            }

        }

        /// <summary>
        /// Deletes every post of retailerId in one SaveChanges call. The count of written rows
        /// picks the reply: "True" means at least one post was removed, and "NOT FOUND" means there
        /// was none.
        /// </summary>
        public ActionResult DeletePostByRetailerId()
        {


            int retailerId = Convert.ToInt32(Request["retailerId"]);

            // RemoveRange enumerates the query, which loads the matching posts, then marks each
            // one deleted.
            se.posts.RemoveRange(se.posts.Where(c => c.p_retailer_id == retailerId));

            int changes = se.SaveChanges();

            if (changes != 0)
            {
                var result = new { data = "True" };
                return Json(result, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var result = new { data = "NOT FOUND" };
                return Json(result, JsonRequestBehavior.AllowGet);
            }

        }

        /// <summary>
        /// Find looks p_id up by the entity's primary key. SaveChanges runs even when nothing was
        /// found; it then returns 0, which selects the NOT FOUND reply.
        /// </summary>
        public ActionResult DeletePost()
        {

            int pId = Convert.ToInt32(Request["p_id"]);

            post postobj = se.posts.Find(pId);
            if (postobj != null)
            {
                se.posts.Remove(postobj);
            }

            int changes = se.SaveChanges();

            if (changes != 0)
            {
                var result = new { data = "True" };
                return Json(result, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var result = new { data = "NOT FOUND" };
                return Json(result, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Stores a note only if retailerId names an existing retailer, and returns bare true or
        /// false.
        /// </summary>
        public ActionResult addNote()
        {
            var note1 = new note();
            note1.subject = Request["subject"];
            note1.message = Request["message"];
            note1.retailerId = Convert.ToInt32(Request["retailerId"]);

            // This local r shadows the controller field.
            retailer r = se.retailers.Find(note1.retailerId);

            if (note1 != null && r != null)
            {
                se.notes.Add(note1);
                se.SaveChanges();
                return Json(true, JsonRequestBehavior.AllowGet);

            }
            else
            {
                return Json(false, JsonRequestBehavior.AllowGet);
            }
        }


        /// <summary>
        /// Returns a note's Id, subject, message and retailerId looked up by its key noteId, or
        /// bare false when no note has that key.
        /// </summary>
        public ActionResult getNote()
        {
            var noteId = Convert.ToInt32(Request["noteId"]);

            var obj = se.notes.Find(noteId);

            if (obj != null)
            {
                var myNoteObj = new
                {
                    Id = obj.Id,
                    subject = obj.subject,
                    message = obj.message,
                    retailerId = obj.retailerId
                };
                return Json(myNoteObj, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json(false, JsonRequestBehavior.AllowGet);
            }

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
    /// Reply item of getRetailers and getRetailers_byId: a shop name and its post count.
    /// </summary>
    public class shoplist
    {
        public string shop_name { get; set; }
        public int s_count { get; set; }
    }

    /// <summary>
    /// Entry type for getRetailerById. Each member starts as an empty instance and that action sets
    /// exactly one per entry, so a serialized entry always contains all four objects.
    /// </summary>
    public class RetailerList
    {
        public MyShop myShops = new MyShop();
        public MyPost myPost = new MyPost();
        public MyRetailer myRetailers = new MyRetailer();
        public MyNote myNotes = new MyNote();
    }
    
}
