/*
 * Registers the default Web API route api/{controller}/{id}. Because id is optional, both api/x
 * and api/x/5 reach controller x.
 */
using System.Web;
using System.Web.Http;

namespace Dalmelix
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {

            config.Routes.MapHttpRoute(
                  name: "DefaultApi",
                  routeTemplate: "api/{controller}/{id}",
                  defaults: new { id = RouteParameter.Optional }
              );
        }
    }
}
