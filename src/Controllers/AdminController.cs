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
            ad = se.admins.Where(x => x.password.Equals(password) && x.user_name.Equals(name)).FirstOrDefault();
            if (ad != null)
            {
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
            ad = se.admins.Where(x => x.user_name.Equals(name)).FirstOrDefault();
            if (ad != null)
            {
                ad.password = password;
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
            
            List<retailer> d = new List<retailer>();
            List<retailer> data = new List<retailer>();
            d = se.retailers.ToList();
            for (int i = 0; i < d.Count(); i++)
            {
                retailer r1 = new retailer();
                r1.Id = d[i].Id;
                r1.name = d[i].name;
                r1.r_name = d[i].r_name;
                r1.r_address = d[i].r_address;
                r1.r_ph_number = d[i].r_ph_number;
                r1.r_user_name = d[i].r_user_name;
                data.Add(r1);
            }
            return Json(data, JsonRequestBehavior.AllowGet);
        }

        public ActionResult getRetailers()
        {
            
            List<post> postList = se.posts.ToList();
            List<shop> shopList = se.shops.ToList();
            List<string> store_names = new List<string>();
            shoplist s = new shoplist();
            List<shoplist> data = new List<shoplist>();
            List<string> shopname = new List<string>();

            for (int i = 0; i < shopList.Count; i++) {
                store_names.Add(shopList[i].s_name);
            }
            for (int i = 0; i < store_names.Count; i++) {
                int count = 0;
                string shop_name = store_names[i];
                for (int j = 0; j < postList.Count; j++) {
                    Console.WriteLine();
                    if (postList[j].s_name.Equals(store_names[i])) {
                        count++;
                        shop_name = store_names[i];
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
            if (disposing) { se.Dispose(); }
            base.Dispose(disposing);
        }
    }
}
