/*
 * Application startup configures Web API, then the global MVC filters, then the MVC routes, and
 * application end calls NinjectWebCommon.Stop. Because Web API is configured first, any routes it
 * registers are matched ahead of the default MVC route.
 */
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;
using Classroom.App_Start;

namespace Classroom
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
        }

        protected void Application_End()
        {
            NinjectWebCommon.Stop();
        }
    }
}
