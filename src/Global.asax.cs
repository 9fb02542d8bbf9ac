/*
 * Sets up MVC when the application starts: it registers areas, a global HandleErrorAttribute
 * filter, and one default route that sends bare URLs to Post/Index.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Mvc3Blog.Infrastructure;

namespace Mvc3Blog
{
	public class MvcApplication : HttpApplication
	{
		public static void RegisterGlobalFilters(GlobalFilterCollection filters)
		{
			filters.Add(new HandleErrorAttribute());
		}

		public static void RegisterRoutes(RouteCollection routes)
		{
			// Keeps .axd handler requests out of MVC routing.
			routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

			routes.MapRoute(
				"Default", // Route name
				"{controller}/{action}/{id}", // URL with parameters
				new { controller = "Post", action = "Index", id = UrlParameter.Optional} 
			);
		}

		protected void Application_Start()
		{
			AreaRegistration.RegisterAllAreas();

			RegisterGlobalFilters(GlobalFilters.Filters);
			RegisterRoutes(RouteTable.Routes);
		}
	}
}
