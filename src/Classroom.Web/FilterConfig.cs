using System.Web;
using System.Web.Mvc;

namespace Classroom
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
            filters.Add(new HttpErrorPassThrough());
        }

        /// <summary>
        /// HandleErrorAttribute leaves an action's HttpException other than 500 (such as a 404) to
        /// the server, but on Mono it reads every exception as a 500; this filter, run before it,
        /// answers such an exception with its own status code.
        /// </summary>
        class HttpErrorPassThrough : IExceptionFilter
        {
            public void OnException(ExceptionContext filterContext)
            {
                var httpException = filterContext.Exception as HttpException;
                if (httpException != null && httpException.GetHttpCode() != 500)
                {
                    filterContext.Result = new HttpStatusCodeResult(httpException.GetHttpCode());
                    filterContext.ExceptionHandled = true;
                }
            }
        }
    }
}
