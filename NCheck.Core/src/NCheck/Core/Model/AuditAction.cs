/*
 * Actions recorded for auditing. Values after LOGOUT are numbered implicitly, so ADD_EVENTLOG is 2
 * and DELETE_PERSON is 7.
 */
namespace NCheck.Core.Model
{
    public enum AuditAction
    {
        //System
        LOGIN = 0,
        LOGOUT = 1,

        //EVENT_LOG
        ADD_EVENTLOG,
        MODIFY_EVENTLOG,
        DELETE_EVENTLOG,

        //PERSON
        ADD_PERSON,
        MODIFY_PERSON,
        DELETE_PERSON
    }
}
