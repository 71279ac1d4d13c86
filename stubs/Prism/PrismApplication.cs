// Stand-in for Prism.Unity's PrismApplication, which is not served here: makes the Unity
// container, registers the program's types, loads the module catalog and shows the shell.
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

[assembly: System.Windows.Markup.XmlnsDefinition("http://prismlibrary.com/", "Prism.Unity")]
[assembly: System.Windows.Markup.XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: System.Windows.Markup.XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]

namespace Prism.Unity
{
    public abstract class PrismApplication : Application
    {
        public IContainerProvider Container => ContainerLocator.Container;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Initialize();
        }

        protected virtual void Initialize()
        {
            ContainerLocator.SetContainerExtension(() => new UnityContainerExtension());
            var registry = ContainerLocator.Current;
            registry.RegisterInstance(typeof(IEventAggregator), new EventAggregator());
            registry.RegisterInstance(typeof(IRegionManager), new RegionManager(registry));
            Prism.Mvvm.ViewModelLocationProvider.Factory = type => ContainerLocator.Container.Resolve(type);
            RegisterTypes(registry);
            var catalog = CreateModuleCatalog();
            ConfigureModuleCatalog(catalog);
            registry.RegisterInstance(typeof(IModuleCatalog), catalog);
            var shell = CreateShell();
            if (shell != null)
            {
                MainWindow = shell;
            }
            new ModuleManager(ContainerLocator.Current, catalog).Run();
            OnInitialized();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract Window CreateShell();

        protected virtual IModuleCatalog CreateModuleCatalog() => new ModuleCatalog();

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog) { }

        protected virtual void OnInitialized() => MainWindow?.Show();
    }
}
