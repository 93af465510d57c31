// Stand-in of the CMS host, which cannot be had here: only the types and members that are called.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.Security;

namespace EPiServer.Core
{
    public interface IContent { Guid ContentGuid { get; } }

    public abstract class BlockData : IContent
    {
        /// <summary>
        /// ContentGuid is fixed at construction and read-only here, while in the CMS
        /// IContent.ContentGuid can also be set.
        /// </summary>
        public Guid ContentGuid { get; } = Guid.NewGuid();
        public BlockData CreateWritableClone() => (BlockData)MemberwiseClone();
    }
}

namespace EPiServer.DataAccess
{
    public enum SaveAction { CheckIn, Publish }
}

namespace EPiServer.Security
{
    public enum AccessLevel { NoAccess }
}

namespace EPiServer
{
    public class ContentEventArgs : EventArgs { public IContent Content { get; set; } }

    public interface IContentEvents { event EventHandler<ContentEventArgs> PublishingContent; }

    /// <summary>
    /// Save returns nothing here, whereas the real IContentRepository.Save returns the
    /// ContentReference of the saved content.
    /// </summary>
    public interface IContentRepository { void Save(IContent content, SaveAction action, AccessLevel access); }

    public class InMemoryContentRepository : IContentRepository, IContentEvents
    {
        public event EventHandler<ContentEventArgs> PublishingContent;
        public readonly List<(SaveAction Action, IContent Content)> Saves = new List<(SaveAction, IContent)>();

        public void Save(IContent content, SaveAction action, AccessLevel access)
        {
            if (action == SaveAction.Publish)
            {
                Validator.ValidateObject(content, new ValidationContext(content), true);
                PublishingContent?.Invoke(this, new ContentEventArgs { Content = content });
            }
            Saves.Add((action, content));
        }

        public IContent Get(Guid contentGuid) => Saves.Last(save => save.Content.ContentGuid == contentGuid).Content;
    }
}

namespace EPiServer.ServiceLocation
{
    public static class ServiceLocator { public static readonly Dictionary<Type, object> Services = new Dictionary<Type, object>(); }

    public struct Injected<T> { public T Service => (T)ServiceLocator.Services[typeof(T)]; }
}

namespace EPiServer.Framework
{
    public class InitializableModuleAttribute : Attribute { }

    public class ModuleDependencyAttribute : Attribute { public ModuleDependencyAttribute(Type dependency) { Dependency = dependency; } public readonly Type Dependency; }
}

namespace EPiServer.Framework.Initialization
{
    public interface IInitializableModule { void Initialize(InitializationEngine context); void Uninitialize(InitializationEngine context); }

    public class InitializationEngine
    {
        public readonly List<IInitializableModule> Modules = new List<IInitializableModule>();

        public InitializationEngine(params Assembly[] assemblies)
        {
            foreach (var type in assemblies.SelectMany(assembly => assembly.GetTypes()).Where(type => type.IsDefined(typeof(InitializableModuleAttribute))))
                Add(type);
        }

        private void Add(Type type)
        {
            if (Modules.Any(module => module.GetType() == type)) return;
            foreach (var dependency in type.GetCustomAttributes<ModuleDependencyAttribute>()) Add(dependency.Dependency);
            Modules.Add((IInitializableModule)Activator.CreateInstance(type));
        }

        public void Initialize() => Modules.ForEach(module => module.Initialize(this));
        public void Uninitialize() => Enumerable.Reverse(Modules).ToList().ForEach(module => module.Uninitialize(this));
    }
}

namespace EPiServer.Web
{
    /// <summary>
    /// Both methods are empty here, while the CMS's own InitializationModule performs the site's
    /// start-up; modules depending on it only gain its place in the order.
    /// </summary>
    [InitializableModule]
    public class InitializationModule : IInitializableModule { public void Initialize(InitializationEngine context) { } public void Uninitialize(InitializationEngine context) { } }
}

namespace EPiServer.Web.Mvc
{
    public abstract class BlockController<T> : Controller where T : BlockData { public abstract ActionResult Index(T currentBlock); }
}

namespace EPiServer.DataAbstraction
{
    public static class SystemTabNames { public const string Content = "Information"; }
}

namespace EPiServer.DataAnnotations
{
    public class ContentTypeAttribute : Attribute { public string DisplayName, GUID, Description; }

    public class ImageUrlAttribute : Attribute { public ImageUrlAttribute(string path) { Path = path; } public readonly string Path; }
}
