/*
 * Exercises the embed-block plugin against the stub host, a stub render service serving a fresh
 * temporary folder, and the example's shared repository. The static constructor writes two
 * designs, starts the service on the configured API URL's port and starts the host once, so all
 * tests share one repository and engine. Tests publish blocks, render them and check iframe
 * heights, stored tags and the plugin's extra saves.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using System.IO;
using System.Net;
using System.Web.Mvc;
using EPiServer.DataAccess;
using EPiServer.Framework.Initialization;
using EPiServer.Security;
using EPiServer.Web;
using Obleren.Plugins.Episerver.Business;
using Obleren.Plugins.Episerver.Models;
using RazorGenerator.Mvc;
using Xunit;
using static Example.Program;

public class PluginTests
{
    /// <summary>
    /// The stub service listens on this URL's port, and the expected URLs are this value with the
    /// key appended.
    /// </summary>
    private static readonly string ApiUrl = ConfigurationManager.AppSettings["Obleren.ApiUrl"];
    private static readonly string Designs = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
    private static readonly InitializationEngine Engine;

    static PluginTests()
    {
        Design("sized", "<div data-size=\"800x600\"></div>");
        Design("plain", "<div></div>");
        RenderService.Program.Start(Designs, new Uri(ApiUrl).Port);
        // After a request Mono seeks the settings by an entry assembly, which tests lack: read them first.
        BlobHelper.ParseProjectUrl(new OblerenEmbedBlock());
        Engine = Start();
    }

    private static void Design(string key, string html) => File.WriteAllText(Path.Combine(Designs, key + ".html"), html);

    private static OblerenEmbedBlock Publish(string key)
    {
        var block = new OblerenEmbedBlock { OblerenKey = key };
        Repository.Save(block, SaveAction.Publish, AccessLevel.NoAccess);
        return block;
    }

    [Fact]
    public void HostRefusesToPublishABlockWithAnEmptyKey()
    {
        Assert.Throws<ValidationException>(() => Publish(""));
    }

    [Fact]
    public void InitializePutsThePrecompiledEngineFirst_UninitializeUnsubscribesFromPublishing()
    {
        Assert.IsType<InitializationModule>(Engine.Modules[0]);
        Assert.IsType<PrecompiledMvcEngine>(ViewEngines.Engines[0]);
        Engine.Uninitialize();
        // With the modules uninitialized the plugin no longer handles publishing, so no tag is
        // set; the engine is then restarted on a fresh request because other tests share it.
        Assert.Null(Publish("sized").Etag);
        BeginRequest();
        Engine.Initialize();
    }

    [Fact]
    public void PublishingStoresTheServicesTagAndChecksTheBlockIn()
    {
        var block = Publish("plain");
        Assert.NotNull(block.Etag);
        // The plugin's own save uses CheckIn, which the repository neither validates nor
        // announces, so it raises no second publish.
        Assert.Contains(Repository.Saves, save => save.Action == SaveAction.CheckIn && save.Content == block);
    }

    [Fact]
    public void IndexRendersTheIframe_AndPublishesACloneWithTheNewTagOnlyWhenTheDesignChanged()
    {
        Design("edited", "<div data-size=\"800x600\">before</div>");
        var block = Publish("edited");
        var saves = Repository.Saves.Count;
        var html = Render(block);
        // The height 75 is 600 × 100 / 800: the 800x600 design scaled to a width of 100.
        Assert.Contains("<iframe id=\"edited\"height=\"75\"", html);
        Assert.Contains("el.src = '" + BlobHelper.ParseProjectUrl(block) + "' + '?width=' + el.offsetWidth", html);
        Assert.Equal(saves, Repository.Saves.Count);
        var tag = block.Etag;
        Design("edited", "<div>after</div>");
        // Without data-size the height falls back to 100%; the changed tag makes the render
        // publish a clone with the new tag, leaving the rendered block's tag as it was.
        Assert.Contains("<iframe id=\"edited\"height=\"100%\"", Render(block));
        var clone = (OblerenEmbedBlock)Repository.Get(block.ContentGuid);
        Assert.NotSame(block, clone);
        Assert.NotEqual(tag, clone.Etag);
        Assert.Equal(new BlobHelper().GetEtag("edited"), clone.Etag);
        Assert.Equal(tag, block.Etag);
    }

    [Fact]
    public void ParseProjectUrlAddsTheScreenOnlyWhenOneIsSet()
    {
        Assert.Equal(ApiUrl + "abc", BlobHelper.ParseProjectUrl(new OblerenEmbedBlock { OblerenKey = "abc", OblerenScreen = "" }));
        Assert.Equal(ApiUrl + "abc/s1", BlobHelper.ParseProjectUrl(new OblerenEmbedBlock { OblerenKey = "abc", OblerenScreen = "s1" }));
    }

    [Fact]
    public void GetHeightScalesTheDesignToWidth100_Or100Percent_AndAnUnknownKeyThrows()
    {
        Assert.Equal("75", BlobHelper.GetHeight("sized"));
        Assert.Equal("100%", BlobHelper.GetHeight("plain"));
        // A missing design is answered with 404, which surfaces as a WebException.
        Assert.Throws<WebException>(() => BlobHelper.GetHeight("unknown"));
    }
}
