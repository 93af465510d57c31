/*
 * Holds the render service base address that design keys are appended to.
 */
namespace Obleren.Plugins.Episerver.Business
{
    internal class Constants
    {
        public const string ApiUrl = "https://api.embedrender.example/v2.0.0/render/html/";
    }
}
