/*
 * Gives DataSyncService an empty finalizer and a private sync routine that passes
 * SyncOption.ALL_ENTITIES to ManualDataSync.
 */
using Common.UI.EventAggregators;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheckDatabase;
using NCheckStandalone;

namespace CyviLin.Domain
{
    public partial class DataSyncService
    {
        /// <summary>
        /// The body is empty, so finalization runs no cleanup here.
        /// </summary>
        ~DataSyncService()
        {
        }

        #region Sync

        /// <summary>
        /// Does the sync.
        /// </summary>
        private void OldSync()
        {
            ManualDataSync(SyncOption.ALL_ENTITIES);
        }

        #endregion

    }
}
