/*
 * Renders the embed block, but first asks the render service for the design's current version tag.
 * When that tag differs from the one stored on the block, a writable clone carrying the new tag is
 * published with access checks skipped. The partial view is then returned with the block instance
 * that was passed in, not the clone.
 */
using System.Web.Mvc;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Web.Mvc;
using Obleren.Plugins.Episerver.Models;
using System.Net;


namespace Obleren.Plugins.Episerver.Controllers
{
    public class OblerenEmbedBlockController : BlockController<OblerenEmbedBlock>
    {
        private Injected<IContentRepository> _contentRepo;
        /// <summary>
        /// The index action for the partial controller
        /// </summary>
        /// <param name="currentBlock">The current block</param>
        /// <returns>An action result</returns>

        public override ActionResult Index(OblerenEmbedBlock currentBlock)
        {
            // This runs on every render, so each render makes one request to the render service
            // before the view is produced.
            var productionEtag = GetProductionEtag(currentBlock.Etag, currentBlock.OblerenKey);
            if(!productionEtag.Equals(currentBlock.Etag)){
                // The block passed to the action is read-only, so the tag can only be changed and
                // saved on a writable clone.
                var newBlock = currentBlock.CreateWritableClone() as OblerenEmbedBlock;
                newBlock.Etag = productionEtag;
                _contentRepo.Service.Save((IContent)newBlock, SaveAction.Publish, AccessLevel.NoAccess);
            }
            return this.PartialView("~/Views/Blocks/OblerenEmbedBlock.cshtml", currentBlock);
        }
        /// <summary>
        /// Get the published etag for this content block
        /// </summary>
        /// <param name="oblerenKey">The Obleren key that represents the published embed</param>
        string GetProductionEtag(string currentEtag, string oblerenKey)
        {
            WebRequest request = WebRequest.Create(Business.Constants.ApiUrl + oblerenKey);
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                // GetResponse throws a WebException for error statuses, so a tag is only returned
                // from a successful response.
                return response.Headers["Etag"];
            }
        }
    }
}
