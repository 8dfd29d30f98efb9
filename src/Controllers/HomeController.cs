/*
 * Returns a fixed welcome string as JSON from Index, with GET allowed so a plain request receives
 * it.
 */
using Dalmelix.Models;
using System;
using System.Web;
using System.Web.Mvc;

namespace Dalmelix.Controllers
{
    public class HomeController : Controller
    {
        DalmelixEntities se = new DalmelixEntities();
        consumer c = new consumer();
        retailer r = new retailer();
        shop sh = new shop();
        public JsonResult Index()
        {
            
            return Json("WELCOME TO MY SHOPAZ ", JsonRequestBehavior.AllowGet);
        }

    }
}
