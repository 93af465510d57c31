/*
 * Holds the render service base address that design keys are appended to. The appSettings key
 * "Obleren.ApiUrl" points the plug-in at another render service.
 */
using System.Configuration;

namespace Obleren.Plugins.Episerver.Business
{
    internal class Constants
    {
        public static readonly string ApiUrl = ConfigurationManager.AppSettings["Obleren.ApiUrl"] ?? "https://api.embedrender.example/v2.0.0/render/html/";
    }
}
