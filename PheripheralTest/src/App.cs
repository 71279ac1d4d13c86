/*
 * Starts the WPF app through Prism: the container resolves MainWindow as the shell, no extra types
 * are registered, and module catalog creation defers to the base.
 */
using Prism.Ioc;
using Prism.Modularity;
using PheripheralTest.Views;
using System.Windows;
using Prism.Unity;

namespace PheripheralTest
{
    public partial class App : PrismApplication
    {
        protected override Window CreateShell()
        {
            return Container.Resolve<MainWindow>();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        protected override IModuleCatalog CreateModuleCatalog()
        {
            return base.CreateModuleCatalog();
        }
    }
}
