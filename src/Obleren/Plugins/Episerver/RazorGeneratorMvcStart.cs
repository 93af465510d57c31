/*
 * Registers this assembly's precompiled Razor views as the first MVC view engine and as a virtual
 * path factory, preferring newer physical view files for local requests.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.WebPages;
using RazorGenerator.Mvc;

namespace Obleren.Plugins.Episerver
{
    public static class RazorGeneratorMvcStart
    {
        public static void Start()
        {
	        var engine = new PrecompiledMvcEngine(typeof(RazorGeneratorMvcStart).Assembly) {
				UsePhysicalViewsIfNewer = HttpContext.Current.Request.IsLocal
			};
            ViewEngines.Engines.Insert(0, engine);
            VirtualPathFactoryManager.RegisterVirtualPathFactory(engine);
        }
    }
}
