/*
 * Hooks into CMS startup. It subscribes to the publishing event, allows TLS 1.0 through 1.2 for
 * outgoing requests and registers the precompiled views. Before an embed block is published, its
 * stored tag is replaced with the one the render service reports, and the block is checked in with
 * access checks skipped. Uninitialize removes the subscription.
 */
using System.Net;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Obleren.Plugins.Episerver.Models;

namespace Obleren.Plugins.Episerver.Business.Initialization
{
    [InitializableModule]
    [ModuleDependency(typeof(InitializationModule))]
    public class EpiserverEventsInitialization : IInitializableModule
    {
        private Injected<IContentEvents> _contentEvents;
        private Injected<IContentRepository> _contentRepo;

        ///<inheritdoc />
        public void Initialize(InitializationEngine context)
        {
            _contentEvents.Service.PublishingContent += PublishingContent;
            // The render service is called over HTTPS, and this setting applies to every
            // WebRequest in the process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            RazorGeneratorMvcStart.Start();
        }

        ///<inheritdoc />
        public void Uninitialize(InitializationEngine context)
        {
            _contentEvents.Service.PublishingContent -= PublishingContent;

        }

        private void PublishingContent(object sender, ContentEventArgs e)
        {
            if (e.Content is OblerenEmbedBlock)
            {
                //Get the latest Etag from Obleren
                BlobHelper helper = new BlobHelper();
                ((OblerenEmbedBlock)e.Content).Etag = helper.GetEtag(((OblerenEmbedBlock)e.Content).OblerenKey);
                _contentRepo.Service.Save(e.Content, SaveAction.CheckIn, AccessLevel.NoAccess);
            }
        }
    }
}
