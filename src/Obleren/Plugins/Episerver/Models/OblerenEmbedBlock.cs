/*
 * Defines the CMS block type for an embedded design. Editors fill in the design key and an
 * optional screen, and two hidden fields hold data kept by the plugin.
 */
using System.ComponentModel.DataAnnotations;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAnnotations;

namespace Obleren.Plugins.Episerver.Models
{
    [ContentType(DisplayName = "Obleren Embed block", GUID = "5E85B789-4470-4B7D-816D-50D7CE79C98A", Description = "")]
    [ImageUrl("~/contentfiles/any/images/obleren_logo_cyan_120px.png")]
    public class OblerenEmbedBlock : BlockData
    {
        [Display(
            Name = "Obleren Project ID",
            Description = "",
            GroupName = SystemTabNames.Content,
            Order = 1)]
        [Required]
        public virtual string OblerenKey { get; set; }

        /// <summary>
        /// Optional; when it is null or empty, BlobHelper.ParseProjectUrl leaves the screen segment
        /// off the iframe address.
        /// </summary>
        [Display(
            Name = "Screen ID",
            Description = "",
            GroupName = SystemTabNames.Content,
            Order = 1)]
        public virtual string OblerenScreen { get; set; }
        [ScaffoldColumn(false)]
        public virtual string HtmlData { get; set; }
        /// <summary>
        /// Hidden from editors by ScaffoldColumn(false); the publishing handler and the block
        /// controller both write this version tag.
        /// </summary>
        [ScaffoldColumn(false)]
        public virtual string Etag { get; set; }
    }
}
