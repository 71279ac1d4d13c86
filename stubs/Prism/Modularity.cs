// Stand-in for Prism's modules (Prism.Modularity), which are not served here.
using System;
using System.Collections.Generic;
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
        void OnInitialized(IContainerProvider containerProvider);
    }

    public interface IModuleCatalog
    {
        IEnumerable<Type> Modules { get; }
        IModuleCatalog AddModule(Type moduleType);
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<Type> _modules = new List<Type>();

        public IEnumerable<Type> Modules => _modules;

        public IModuleCatalog AddModule(Type moduleType)
        {
            if (!_modules.Contains(moduleType)) _modules.Add(moduleType);
            return this;
        }
    }

    public static class ModuleCatalogExtensions
    {
        public static IModuleCatalog AddModule<T>(this IModuleCatalog catalog) where T : IModule => catalog.AddModule(typeof(T));
    }

    /// <summary>Loads the catalog's modules: RegisterTypes on each, then OnInitialized on each.</summary>
    public class ModuleManager
    {
        private readonly IContainerExtension _container;
        private readonly IModuleCatalog _catalog;

        public ModuleManager(IContainerExtension container, IModuleCatalog catalog)
        {
            _container = container;
            _catalog = catalog;
        }

        public void Run()
        {
            var modules = new List<IModule>();
            foreach (var type in _catalog.Modules)
                modules.Add((IModule)_container.Resolve(type));
            foreach (var module in modules)
                module.RegisterTypes(_container);
            foreach (var module in modules)
                module.OnInitialized(_container);
        }
    }
}
