/*
 * Declares the Prism PubSubEvent types that view models and services use to notify each other
 * through the shared IEventAggregator, plus small payload classes for some of them. A publisher
 * and its subscribers obtain the same event instance with GetEvent<T>(), so the generic argument
 * fixes what Publish must pass and what every subscriber receives. Events that derive from the
 * non-generic PubSubEvent carry no payload and only signal that something happened. Each payload
 * class pairs a state enum with an untyped Data object.
 */
using NCheck.Core.Model;
using NCheck.Core.Util;
using Prism.Events;

using Common.UI.Domain;

//This file contains all Event Aggregators which will be reusable acroos all over applications.

namespace Common.UI.EventAggregators
{
    public class ServiceModeChangedEvent : PubSubEvent<bool>
    {
    }

    public class LogInLogoutPropertyChangedEvent : PubSubEvent<bool>
    {
    }

    public class DevicePropertyChangedEvent : PubSubEvent<DeviceView>
    {
    }

    public class RegisterPropertyEnabledChangedEvent : PubSubEvent<bool>
    {
    }

    /// <summary>
    /// Non-generic, so Publish() takes no argument and subscribers learn only that the reset
    /// happened.
    /// </summary>
    public class ResultsResetChangedEvent : PubSubEvent
    {
    }

    public class ServiceSettingsChangedEvent : PubSubEvent<ServiceSetting>
    {
    }

    public class LicenseModeChangedEvent : PubSubEvent
    {
    }

    public class AppCloseNotifyEvent : PubSubEvent
    {
    }

    public class KioskModePropertyChangedEvent : PubSubEvent<bool>
    {
    }

    public class WarningMessageChangeEvent : PubSubEvent<WarningMessageInfo>
    {
    }

    
    //Sync status

    public class SyncDataStatusChangeEvent : PubSubEvent<SyncDataStatus>
    {
    }

    public class SyncDataOptionAvailabilityChangeEvent : PubSubEvent<bool>
    {
    }

    public class ManualDataSyncEvent : PubSubEvent<SyncOption>
    {
    }

    public class ManualDataSyncOnButtonEvent : PubSubEvent<SyncOption>
    {
    }

    public class SyncDataProgressChangeEvent : PubSubEvent<double>
    {
    }

    /// <summary>
    /// The payload is nullable, so subscribers must handle a null count as well as a number.
    /// </summary>
    public class SyncedUserCountChangeEvent : PubSubEvent<long?>
    {
    }

    public class SyncDataResultChangeEvent : PubSubEvent<bool>
    {
    }

    // Update Result Event
    public class UpdateResultViewEvent : PubSubEvent<UpdateResultViewInfoCollection>
    {
    }

    
    
    public class UpdateSessionInfoEvent : PubSubEvent<IPCPayLoad>
    {
    }

    public class ApplicationActivateDeactivateEvent : PubSubEvent<ApplicationState>
    {
    }

    public class RegisteredGroupPersonLocationInfoChangedEvent : PubSubEvent<RegisteredGroupPersonLocationInfo>
    {
    }

    public class NCheckStateChangedEvent : PubSubEvent<NCheckState>
    {
    }

    public class NCheckWebControlPanelStateChangedEvent : PubSubEvent<NCheckWebControlPanelData>
    {
    }
    
    /// <summary>
    /// Subscribers read State and cast Data themselves; nothing in the type ties a particular Data
    /// shape to a State value.
    /// </summary>
    public class NCheckWebControlPanelData
    {
        public NCheckWebControlPanelState State { get; set; }
        public object Data { get; set; }
    }

    /// <summary>
    /// Same State-plus-object shape as NCheckWebControlPanelData, published through
    /// NCheckV4DatabaseMigrationStateChangedEvent.
    /// </summary>
    public class NCheckV4DatabaseMigrateData
    {
        public NCheckV4DatabaseMigrationState MigrationState { get; set; }
        public object Data { get; set; }
    }
    
    public class NCheckV4DatabaseMigrationStateChangedEvent : PubSubEvent<NCheckV4DatabaseMigrateData>
    {
    }

    public class NCheckDataSyncServiceStateChangedEvent : PubSubEvent<NCheckDataSyncServiceState>
    {
    }

    /// <summary>
    /// Carries an enrollment state together with whatever object the publisher attaches for that
    /// state.
    /// </summary>
    public class NCheckBiometricEnrollData
    {
        public BiometircEnrollState EnrollState { get; set; }
        public object Data { get; set; }
    }

    public class NCheckBarcodeRFIDEnrollData
    {
        public BarcodeRFIDEnrollState EnrollState { get; set; }
        public object Data { get; set; }
    }

    public class NCheckBiometricEnrollStateChangedEvent : PubSubEvent<NCheckBiometricEnrollData>
    {
    }

    public class NCheckBarcodeRFIDEnrollStateChangedEvent : PubSubEvent<NCheckBarcodeRFIDEnrollData>
    {
    }

    public class NCheckMultifaceStateChangedEvent : PubSubEvent<NCheckMultifaceState>
    {
    }

    public class BiometricMatchingServiceChangedEvent : PubSubEvent<BiometricMatchingServiceState>
    {
    }

    public class AttendanceStateChangedEvent : PubSubEvent<AttendanceState>
    {
    }
}
