// Stand-in of the precompiled-view library, which no registry serves: a view engine over the [PageVirtualPath] pages of one assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.WebPages;

namespace RazorGenerator.Mvc
{
    public class PrecompiledMvcEngine : VirtualPathProviderViewEngine, IVirtualPathFactory
    {
        private readonly Assembly _assembly;
        private readonly Dictionary<string, Type> _pages;

        public PrecompiledMvcEngine(Assembly assembly)
        {
            _assembly = assembly;
            _pages = assembly.GetTypes().Where(type => type.IsDefined(typeof(PageVirtualPathAttribute)))
                .ToDictionary(type => type.GetCustomAttribute<PageVirtualPathAttribute>().VirtualPath, StringComparer.OrdinalIgnoreCase);
            ViewLocationFormats = PartialViewLocationFormats = new[] { "~/Views/{1}/{0}.cshtml", "~/Views/Shared/{0}.cshtml" };
            FileExtensions = new[] { "cshtml" };
        }

        // When true, a view whose physical file is newer than the assembly is left to the next engine.
        public bool UsePhysicalViewsIfNewer { get; set; }

        public bool Exists(string virtualPath)
        {
            var file = Path.Combine(HttpRuntime.AppDomainAppPath, virtualPath.TrimStart('~', '/'));
            return _pages.ContainsKey(virtualPath)
                && !(UsePhysicalViewsIfNewer && File.Exists(file) && File.GetLastWriteTimeUtc(file) > File.GetLastWriteTimeUtc(_assembly.Location));
        }

        public object CreateInstance(string virtualPath)
        {
            var page = (WebPageRenderingBase)Activator.CreateInstance(_pages[virtualPath]);
            page.VirtualPath = virtualPath;
            return page;
        }

        protected override bool FileExists(ControllerContext controllerContext, string virtualPath) => Exists(virtualPath);

        protected override IView CreatePartialView(ControllerContext controllerContext, string partialPath) => new View { Page = () => CreateInstance(partialPath) };

        /// <summary>
        /// masterPath is ignored and Render passes no start page, whereas RazorGenerator's own view
        /// applies the master layout and runs _ViewStart pages for full views.
        /// </summary>
        protected override IView CreateView(ControllerContext controllerContext, string viewPath, string masterPath) => new View { Page = () => CreateInstance(viewPath) };

        private class View : IView
        {
            public Func<object> Page;

            public void Render(ViewContext viewContext, TextWriter writer)
            {
                var page = (WebViewPage)Page();
                page.ViewContext = viewContext;
                page.ViewData = viewContext.ViewData;
                page.InitHelpers();
                page.ExecutePageHierarchy(new WebPageContext(viewContext.HttpContext, null, viewContext.ViewData.Model), writer, null);
            }
        }
    }
}
