using System.CodeDom.Compiler;
using System.Web;
using System.Web.Mvc;
using System.Web.WebPages;
using Obleren.Plugins.Episerver.Business;
using Obleren.Plugins.Episerver.Models;

namespace ASP
{
    [GeneratedCode("RazorGenerator", "2.0.0.0")]
    [PageVirtualPath("~/Views/Blocks/OblerenEmbedBlock.cshtml")]
    public class _Views_Blocks_OblerenEmbedBlock_cshtml : WebViewPage<OblerenEmbedBlock>
    {
        public override void Execute()
        {
            WriteLiteral("<div style='height: 100%' class=\"obleren-embed\">\r\n    <iframe id=\"");
            Write(Model.OblerenKey);
            WriteLiteral("\"height=\"");
            Write(BlobHelper.GetHeight(Model.OblerenKey));
            WriteLiteral("\" style=\"width: 100%; border: 0;\" border=\"0\"></iframe>\r\n</div>    ");
            WriteLiteral("<script> function ready() {var el = document.getElementById('" + HttpUtility.JavaScriptStringEncode(Model.OblerenKey)
                + "'); el.src = '" + HttpUtility.JavaScriptStringEncode(BlobHelper.ParseProjectUrl(Model))
                + "' + '?width=' + el.offsetWidth}; document.addEventListener('DOMContentLoaded', ready);</script>");
        }
    }
}
