/*
 * Prism module that receives the region manager through its constructor and keeps it in a private
 * field. It registers no types with the container and runs no code when the module is initialized.
 */
using System.Net.NetworkInformation;
using Prism;
using Prism.Ioc;
using Neurotec.Licensing;
using Prism.Modularity;
using Prism.Regions;
using System.Net.Sockets;
using Neurotec.Devices;
using System.Media;
using Neurotec.Biometrics.Client;
using Neurotec;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Standards;
using Neurotec.Media;
using NCheck.Core.LoggerUtil;

namespace MelreTor
{
    /// <summary>
    /// Prism calls RegisterTypes and then OnInitialized while loading the module; both bodies here
    /// are empty.
    /// </summary>
    public class MelreTorModule : IModule
    {
        #region Private Fields
        private IRegionManager _regionManager;
        #endregion

        #region Constructor
        public MelreTorModule(IRegionManager regionManager)
        {
            // Assign regionManager
            _regionManager = regionManager;
        }
        #endregion

        #region Public Methods     

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }
        #endregion

    }
}
