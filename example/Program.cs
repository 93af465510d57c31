// The example host: publishes a block per design given as KEY or KEY/SCREEN, then renders them per input line.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using EPiServer;
using EPiServer.DataAccess;
using EPiServer.DataAnnotations;
using EPiServer.Framework.Initialization;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using Obleren.Plugins.Episerver.Controllers;
using Obleren.Plugins.Episerver.Models;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// One object is both the content repository and its publishing events, so saves made here
        /// raise the events the plugin subscribes to; the tests share it too.
        /// </summary>
        public static readonly InMemoryContentRepository Repository = new InMemoryContentRepository();

        public static void Main(string[] args)
        {
            // Start must come first: it creates the HttpContext that MapPath below needs.
            var engine = Start();
            var type = typeof(OblerenEmbedBlock);
            var contentType = type.GetCustomAttribute<ContentTypeAttribute>();
            var thumbnail = type.GetCustomAttribute<ImageUrlAttribute>().Path;
            Console.WriteLine(contentType.DisplayName + " " + contentType.GUID + ", thumbnail " + thumbnail
                + (File.Exists(HttpContext.Current.Server.MapPath(thumbnail)) ? " found" : " missing"));
            // Lists properties declared on the block type itself, except those marked
            // [ScaffoldColumn(false)]; each listed one needs a [Display] name.
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                if (property.GetCustomAttribute<ScaffoldColumnAttribute>()?.Scaffold != false)
                    Console.WriteLine("  " + property.GetCustomAttribute<DisplayAttribute>().Name + (property.IsDefined(typeof(RequiredAttribute)) ? " (required)" : ""));
            var blocks = new List<Guid>();
            foreach (var design in args)
            {
                // With a limit of two, "abc/s1/x" gives key "abc" and screen "s1/x"; "abc" alone
                // gives a null screen.
                var parts = design.Split(new[] { '/' }, 2);
                var block = new OblerenEmbedBlock { OblerenKey = parts[0], OblerenScreen = parts.Length > 1 ? parts[1] : null };
                try
                {
                    // A refused publish records no save and adds no guid, so that design is never
                    // rendered.
                    Repository.Save(block, SaveAction.Publish, AccessLevel.NoAccess);
                    blocks.Add(block.ContentGuid);
                    Console.WriteLine("Published " + design + " with tag " + block.Etag);
                }
                catch (ValidationException e) { Console.WriteLine("Refused " + design + ": " + e.Message); }
            }
            while (Console.ReadLine() != null)
                foreach (var guid in blocks)
                {
                    var block = (OblerenEmbedBlock)Repository.Get(guid);
                    Console.WriteLine(Render(block));
                    // Get returns the latest save for the guid, so a different object after Render
                    // means rendering saved a new one, which later input lines then render.
                    var latest = (OblerenEmbedBlock)Repository.Get(guid);
                    if (latest != block) Console.WriteLine("Published a clone with tag " + latest.Etag);
                }
            engine.Uninitialize();
        }

        // Makes the current HttpContext a new request from this machine, with ~ at this program's folder.
        public static void BeginRequest()
        {
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("", "", TextWriter.Null));
        }

        public static InitializationEngine Start()
        {
            BeginRequest();
            // Injected<T> looks services up here by type; both are set before Initialize so
            // modules starting there can find them.
            ServiceLocator.Services[typeof(IContentRepository)] = ServiceLocator.Services[typeof(IContentEvents)] = Repository;
            // Only the plugin's assembly is scanned; modules from elsewhere join only as
            // dependencies of modules found there.
            var engine = new InitializationEngine(typeof(OblerenEmbedBlock).Assembly);
            engine.Initialize();
            return engine;
        }

        public static string Render(OblerenEmbedBlock block)
        {
            BeginRequest();
            // Swapping in a StringWriter after BeginRequest captures the view's HTML from the
            // fresh request.
            var html = HttpContext.Current.Response.Output = new StringWriter();
            var controller = new OblerenEmbedBlockController();
            // The controller value fills {1} in the view engine's location formats, so views are
            // sought under ~/Views/OblerenEmbedBlock/.
            var routeData = new RouteData { Values = { ["controller"] = "OblerenEmbedBlock" } };
            controller.ControllerContext = new ControllerContext(new HttpContextWrapper(HttpContext.Current), routeData, controller);
            controller.Index(block).ExecuteResult(controller.ControllerContext);
            return html.ToString();
        }
    }
}
