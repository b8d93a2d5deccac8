// Stand-in for the Weikio.PluginFramework.Abstractions package, which no package registry here serves.
// It holds only what GALREVAN.PortalModules.Base calls: a catalog that finds a plug-in by name and version,
// and the creation of a plug-in with its constructor's services from the service provider.
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weikio.PluginFramework.Abstractions
{
    /// <summary>
    /// A plug-in: its type, named by the type's name and versioned by its assembly's version
    /// </summary>
    public class Plugin
    {
        public Plugin(Type type)
        {
            Type = type;
            Name = type.Name;
            Version = type.Assembly.GetName().Version;
        }

        public Type Type { get; }

        public string Name { get; }

        public Version Version { get; }
    }

    public interface IPluginCatalog
    {
        /// <summary>
        /// The plug-in registered under name and version, null when there is none
        /// </summary>
        Plugin Get(string name, Version version);
    }

    /// <summary>
    /// Catalog filled by the host with plug-in types
    /// </summary>
    public class TypePluginCatalog : IPluginCatalog
    {
        private readonly List<Plugin> _plugins;

        public TypePluginCatalog(params Type[] types)
        {
            _plugins = types.Select(x => new Plugin(x)).ToList();
        }

        public Plugin Get(string name, Version version)
        {
            return _plugins.FirstOrDefault(x => x.Name == name && x.Version == version);
        }
    }

    public static class ServiceProviderExtensions
    {
        /// <summary>
        /// Creates the plug-in's type as T, its constructor's services taken from the provider
        /// </summary>
        public static T Create<T>(this IServiceProvider serviceProvider, Plugin plugin) where T : class
        {
            return (T)ActivatorUtilities.CreateInstance(serviceProvider, plugin.Type);
        }
    }
}
