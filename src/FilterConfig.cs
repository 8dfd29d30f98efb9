/*
 * Adds HandleErrorAttribute to every MVC action, so unhandled exceptions show the error view when
 * custom errors are on.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Http;


namespace Dalmelix
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
            
        }   
    }
    
}
