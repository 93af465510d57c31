/*
 * Reaches the render service for the embed view and the publishing handler. ParseProjectUrl builds
 * the iframe address, GetHeight fetches the iframe's starting height, and GetEtag reads the
 * design's version tag.
 */
using System.Net;
using System.Web;
using Obleren.Plugins.Episerver.Models;

namespace Obleren.Plugins.Episerver.Business
{
    public class BlobHelper
    {
        public static string ParseProjectUrl(OblerenEmbedBlock currentBlock)
        {
            // For example, key "abc" with screen "s1" gives the base address plus "abc/s1"; with
            // an empty screen it gives the base address plus "abc".
            return string.IsNullOrEmpty(currentBlock.OblerenScreen)
                ? Constants.ApiUrl + currentBlock.OblerenKey
                : Constants.ApiUrl + currentBlock.OblerenKey + "/" + currentBlock.OblerenScreen;
        }
        public string GetEtag(string oblerenKey)
        {
            WebRequest request = WebRequest.Create(Constants.ApiUrl + oblerenKey);
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                return response.Headers["Etag"];
            }
        }
        /// <summary>
        /// Get the starting height of the IFrame
        /// </summary>
        /// <param name="oblerenKey">the obleren Key</param>
        public static string GetHeight(string oblerenKey)
        {
            // Requests a render 100 wide and uses its x-canvas-height header, or "100%" when that
            // header is missing.
            WebRequest request = WebRequest.Create(Constants.ApiUrl + oblerenKey + "?width=100");
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                return response.Headers["x-canvas-height"] ?? "100%";
            }
        }
        
    }
}
