/*
 * Declares state and command enums for activation, the main check and registration flow, multiface
 * and attendance phases, enrollment requests, sync and matching service states, named operations,
 * database migration steps and web control panel steps.
 */
namespace Common.UI.EventAggregators
{
    /// <summary>
    /// ACTIAVTED is the first member, so it is the default value of an unset field of this type.
    /// </summary>
    public enum ApplicationState
    {
        ACTIAVTED,
        DEACTIVATED
    }

    public enum NCheckState
    {
        CHECK_REGISTRATION,
        REGISTER,
        CHECK_LICENSE,
        START_ATTENDANCE,
        START_WEB_CONTROL_PANEL,
        START_CONTROL_PANEL,
        START_BIOMETRIC,
        STOP_BIOMETRIC,
        START_MULTIFACE_ATTENDANCE,
        CONTINUE_ATTENDANCE,
        DATA_SYNC,
        CONNECTION_FAILED,
        CONTROL_PANEL_LOGIN
    }

    public enum NCheckMultifaceState
    {
        RECORD_USERS,
        VIEW_RESULTS
    }

    /// <summary>
    /// The request values are separate from START and STOP, so a change that has been asked for and
    /// a finished one are different states.
    /// </summary>
    public enum AttendanceState
    {
        REQUEST_START,
        START,
        REQUEST_STOP,
        STOP
    }

    /// <summary>
    /// BarcodeRFIDEnrollState has the same member names but is a different type, so values of the
    /// two do not convert without a cast.
    /// </summary>
    public enum BiometircEnrollState
    {
        START_ENROLL,
        CANCEL_ENROLL
    }

    public enum BarcodeRFIDEnrollState
    {
        START_ENROLL,
        CANCEL_ENROLL
    }

    /// <summary>
    /// NOT_STARTED is 0, the default, so a new field of this type reads as not started.
    /// </summary>
    public enum NCheckDataSyncServiceState
    {
        NOT_STARTED,
        START,
        RUNNING,
        PAUSED,
        STOP
    }

    public enum BiometricMatchingServiceState
    {
        START,
        STOP
    }

    /// <summary>
    /// Members are numbered implicitly by position, so inserting or reordering one shifts the
    /// numbers of every member after it. That changes any value stored or sent as an integer.
    /// </summary>
    public enum NCheckOperation
    {
        ADD_USER,
        EDIT_USER,
        DELETE_USER,
        UPDATE_BIOMETRICS,
        RESTORE_DATABASE,
        BACKUP_DATABASE,
        EXPORT_DATA,
        IMPORT_DATA,
        REEXTRACT_BIOMETRICS,
        GET_AUDIT_LOGS,
        GET_WORK_HOUR_REPORT_DATA,
        GET_ATTENDANCE_REPORT_DATA,
        GET_UNIDENTIFIED_ID_DATA,
        REMOVE_UNIDENTIFIED_ID_DATA,
        GET_EVENT_LOGS,
        GET_EVENT_REPORTS,
        UPDATE_EVENT_LOG,
        DELETE_EVENT_LOG,
        REEVALUATE_EVENT_LOGS,
        LOAD_DEVICE_CONFIGURATIONS,
        UPDATE_DEVICE_CONFIGURATIONS,
        UPDATE_DEVICE_ADMIN,
        CHANGE_ADMIN_PASSWORD,
        CHANGE_DB_PASSWORD,
        STANDALONE_CONTROL_PANEL_LOGIN,
        STANDALONE_CONTROL_PANEL_LOGOUT,
        GET_ALL_SHIFTS,
        GET_PERSON,
        GET_PERSON_BY_EMPCODE,
        GET_UNIDENTIFIED_EVENT_BY_ID,
        GET_EVENT_BY_ID,
        UPDATE_USERS_ON_SYNC,
        REGSITER_EVENT,
        IDENTIFY_VISITOR,
        UPDATE_DEVICE,
        CANCEL_LAST_EVENT,
        GET_DEVICE,
        HEALTH,
        GET_USER_IMAGE,
        UPDATE_IDENTIFIED_EVENT_DATA,
        UPDATE_UNIDENTIFIED_EVENT_DATA,
        SELF_ENROLL,
        RESOURCE,
        MIGRATE_DB_FROM_PREVIOUS_VERSION,
        IDENTIFY_BY_PASS,
        UPDATE_TEMPLATES_ON_INITIALIZE,
        MULTIFACE_UPDATE_UNIDENTIFIED_DATA,
        UPDATE_PASS,
        GET_PASS,
        UPDATE_PASSASSIGNMENT,
        GET_PASSASSIGNMENTS,
        DELETE_BIOMETRICS,
        SEARCH_DEVICE_GROUP,
        GET_AUTHDATA_IMAGE,
        GUARD_RECORD_EVENTLOG,
        GET_PERSONAL_ATTENDANCE_REPORT_DATA,
        GET_PERSONAL_WORK_HOUR_REPORT_DATA,
        GetAllPersons,
        CreateUpdateSelfServicePerson,
        AddAutoIdentification,
        DeleteAutoIdentification,
        TerminalLogin
        
    }

    public enum NCheckV4DatabaseMigrationState
    {
        START_MIGRATION,
        BACK_TO_REGISTRATION_ON_FAIL,
        MIGRATION_DONE
    }

    public enum NCheckWebControlPanelState
    {
        CHECK_LICENSE,
        START_CONTROL_PANEL,
        START_FACE_ENROLL,
        START_FINGER_ENROLL,
        START_IRIS_ENROLL
    }
}
