/*
 * Enum codes used by the license model for execution outcomes, the kind of activation request and
 * the activation result.
 */
namespace NCheck.Core.Model
{
  public enum LicenseExecutionResultFlag
  {
    Error = -1,
    Success = 0,
    AccessDenied = 1,
    Cancelled = 2
  }

  public enum LicenseActivationRequestFlag
  {
    Unknown = 0,
    LicenseFile = 1,
    SerialNumber = 2,
    CreateLicense = 3
  }

  public enum LicenseActivationResult
  {
    Ativated = 0,
    TrialActivationFailed = 1,
    NonTrialActivationFailed = 2
  }
}
