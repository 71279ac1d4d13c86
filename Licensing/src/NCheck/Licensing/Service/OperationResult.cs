/*
 * Outcome codes returned by license operations and written by name in log entries.
 */
namespace NCheck.Licensing.Service;

public enum OperationResult
{
    Success,
    Failed,
    NetworkError,
    ServerError
}
