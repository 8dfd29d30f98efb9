/*
 * Exposes admin operations as JSON actions that read their inputs from request values: credential
 * lookup, password replacement, retailer deletion, a trimmed retailer listing and a per-shop count
 * of posts. Every action works through one DalmelixEntities context created with the controller,
 * queries or changes it, and shapes the reply as an anonymous object or a list serialized with GET
 * allowed. A lookup that finds no row is reported as an object whose Data is false rather than as
 * an HTTP error status. The context is released in Dispose when MVC disposes the controller.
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
    public class AdminController : Controller
    {
        // GET: Admin
        DalmelixEntities se = new DalmelixEntities();
        consumer c = new consumer();
        admin ad = new admin();
        retailer r = new retailer();
        shop sh = new shop();
        public ActionResult Index()
        {
            
            return View();
        }

        public ActionResult Adminlogin()
        {
           
            string name = Request["user_name"];
            string password = Request["password"];
            // FirstOrDefault yields null when no admin row has both the given password and user
            // name, which selects the Data = false reply below.
            ad = se.admins.Where(x => x.password.Equals(password) && x.user_name.Equals(name)).FirstOrDefault();
            if (ad != null)
            {
                // Only id, full name and user name go back to the client, so the stored password
                // is not part of the response.
                var data = new
                {
                    Id = ad.Id,
                    FullName = ad.full_name,
                    UserName = ad.user_name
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
            
            string name = Request["user_name"];
            string password = Request["password"];
            // The admin is found by user name alone; on a match the stored password is overwritten
            // with the request's password value.
            ad = se.admins.Where(x => x.user_name.Equals(name)).FirstOrDefault();
            if (ad != null)
            {
                ad.password = password;
                // AddOrUpdate matches on the entity key, so this already loaded row is updated
                // rather than inserted, and SaveChanges writes the new password.
                se.admins.AddOrUpdate(ad);
                se.SaveChanges();
                var data = new
                {
                    Id = ad.Id,
                    FullName = ad.full_name,
                    UserName = ad.user_name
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



        public ActionResult DeleteRetailer()
        {
            
            // Convert.ToInt32 turns a missing retailerId (null) into 0 and throws FormatException
            // on non-numeric text; Find returns null for an id with no row, giving Data = false.
            int Id = Convert.ToInt32(Request["retailerId"]);
            r = se.retailers.Find(Id);
            if (r != null)
            {
                se.retailers.Remove(r);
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

        public ActionResult getAllRetaile()
        {
            
            // Only id, names, address, phone and user name are copied into fresh retailer objects,
            // so every other property stays at its default in the JSON.
            List<retailer> data = new List<retailer>();
            List<retailer> retailerList = se.retailers.ToList();
            for (int i = 0; i < retailerList.Count(); i++)
            {
                retailer r1 = new retailer();
                r1.Id = retailerList[i].Id;
                r1.name = retailerList[i].name;
                r1.r_name = retailerList[i].r_name;
                r1.r_address = retailerList[i].r_address;
                r1.r_ph_number = retailerList[i].r_ph_number;
                r1.r_user_name = retailerList[i].r_user_name;
                data.Add(r1);
            }
            return Json(data, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Counts posts per shop by matching post.s_name to shop.s_name. For example, shops A and B
        /// with posts named A, A and C give [{A,2},{B,0}]; posts naming no listed shop are not
        /// counted, and shops sharing a name each get the full count.
        /// </summary>
        public ActionResult getRetailers()
        {
            
            List<post> postList = se.posts.ToList();
            List<shop> shopList = se.shops.ToList();
            List<string> shop_names = new List<string>();
            List<shoplist> data = new List<shoplist>();

            for (int i = 0; i < shopList.Count; i++) {
                shop_names.Add(shopList[i].s_name);
            }
            for (int i = 0; i < shop_names.Count; i++) {
                int count = 0;
                string shop_name = shop_names[i];
                for (int j = 0; j < postList.Count; j++) {
                    Console.WriteLine();
                    if (postList[j].s_name.Equals(shop_names[i])) {
                        count++;
                        shop_name = shop_names[i];
                    }
                }

                data.Add(new shoplist()
                {
                    shop_name = shop_name,
                    s_count = count
                });

            }
            return Json(data, JsonRequestBehavior.AllowGet);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing the context here ties its lifetime to the controller's, so it is released
            // after each request.
            if (disposing) { se.Dispose(); }
            base.Dispose(disposing);
        }
    }
}
