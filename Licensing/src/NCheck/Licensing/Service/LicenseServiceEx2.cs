/*
 * Manages the license on this machine. It loads the saved license state from a JSON file at
 * construction, asks an ILicenseServerClient to activate or deactivate, and saves the state after
 * each change. A deactivation the server refuses, or that fails on the network, moves the license
 * to DeactivationPending with a generated id, which DeactivateByEmailAsync or
 * CheckDeactivationStatus must later match to finish the reset. The async operations return an
 * OperationResult rather than throwing and append a line to a plain-text log; a shared lock
 * serializes writes to both files.
 */
using Neurotec.Licensing;
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace NCheck.Licensing.Service;

public class LicenseServiceEx2
{
    private readonly string _licenseFilePath;
    private readonly string _logFilePath;
    private readonly ILicenseServerClient _serverClient;
    /// <summary>
    /// Current license state; replaced whole on load and reset, changed field by field by
    /// activation and pending deactivation.
    /// </summary>
    private LicenseData _licenseData;
    /// <summary>
    /// Held only around the file writes in SaveLicenseData and LogOperation, not around reads or
    /// changes to _licenseData.
    /// </summary>
    private readonly object _lock = new();

    // Thuộc tính chỉ đọc
    public LicenseStatus Status => _licenseData?.Status ?? LicenseStatus.Inactive;
    /// <summary>
    /// Only Active counts, so a DeactivationPending license reads as not activated.
    /// </summary>
    public bool IsActivated => Status == LicenseStatus.Active;
    public string CurrentDeactivationId => _licenseData?.DeactivationId;

    /// <summary>
    /// Null paths fall back to license.dat and license.log in the application base directory; both
    /// paths are set before LoadLicenseData because a load failure writes to the log.
    /// </summary>
    public LicenseServiceEx2(
        string licenseFilePath,
        string logFilePath,
        ILicenseServerClient serverClient)
    {
        _licenseFilePath = licenseFilePath ??
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "license.dat");

        _logFilePath = logFilePath ??
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "license.log");

        _serverClient = serverClient ??
            throw new ArgumentNullException(nameof(serverClient));

        LoadLicenseData();
    }

    /// <summary>
    /// A missing file starts from a fresh Inactive LicenseData; an unreadable file or malformed
    /// JSON is logged and also replaced with a fresh one, so file problems do not escape the
    /// constructor.
    /// </summary>
    private void LoadLicenseData()
    {
        try
        {
            if (File.Exists(_licenseFilePath))
            {
                var json = File.ReadAllText(_licenseFilePath);
                _licenseData = JsonSerializer.Deserialize<LicenseData>(json);
            }
            else
            {
                _licenseData = new LicenseData();
            }
        }
        catch (Exception ex)
        {
            LogError("LoadLicenseData", ex.Message);
            _licenseData = new LicenseData();
        }
    }

    /// <summary>
    /// Writes indented JSON over the whole file. Failures are logged and swallowed, so callers
    /// still report their result even when the state was not persisted.
    /// </summary>
    private void SaveLicenseData()
    {
        try
        {
            lock (_lock)
            {
                var json = JsonSerializer.Serialize(_licenseData, new JsonSerializerOptions
                {
                    WriteIndented = true
                });
                File.WriteAllText(_licenseFilePath, json);
            }
        }
        catch (Exception ex)
        {
            LogError("SaveLicenseData", ex.Message);
        }
    }

    public async Task<OperationResult> ActivateLicenseAsync(string licenseKey)
    {
        try
        {
            // Only an Active license is refused; Inactive and DeactivationPending both go on to
            // the server.
            if (IsActivated)
            {
                LogOperation("Activate", OperationResult.Failed, "License already activated");
                return OperationResult.Failed;
            }

            // This progress entry is logged with Success status before the server has answered.
            LogOperation("Activate", OperationResult.Success,
                "Starting activation process");

            // Gọi server để kích hoạt
            var response = await _serverClient.ActivateLicenseAsync(licenseKey);

            if (response.Success)
            {
                // Cập nhật thông tin license
                _licenseData.LicenseKey = licenseKey;
                _licenseData.Status = LicenseStatus.Active;
                _licenseData.ActivationDate = DateTime.UtcNow;
                _licenseData.ExpiryDate = response.ExpiryDate;
                _licenseData.ActivationId = response.ActivationId;
                // Clears any id left over from an earlier pending deactivation.
                _licenseData.DeactivationId = null;

                // Saved before the success entry is logged, so the file holds the new state first.
                SaveLicenseData();

                LogOperation("Activate", OperationResult.Success,
                    $"License activated successfully. Expires: {response.ExpiryDate:yyyy-MM-dd}");

                return OperationResult.Success;
            }
            else
            {
                // A server rejection leaves the stored state untouched.
                LogOperation("Activate", OperationResult.Failed,
                    $"Activation failed: {response.Message}");
                return OperationResult.Failed;
            }
        }
        catch (Exception ex) when (IsNetworkException(ex))
        {
            // The filter picks out network failures first; any other exception from the client
            // becomes ServerError.
            LogOperation("Activate", OperationResult.NetworkError,
                $"Network error during activation: {ex.Message}");
            return OperationResult.NetworkError;
        }
        catch (Exception ex)
        {
            LogOperation("Activate", OperationResult.ServerError,
                $"Server error during activation: {ex.Message}");
            return OperationResult.ServerError;
        }
    }

    /// <summary>
    /// Requires an Active license with a stored key. On server success the state is reset and
    /// saved. On a server refusal or a network exception the license becomes DeactivationPending
    /// with a new id for the email route. Any other exception returns ServerError and changes
    /// nothing.
    /// </summary>
    public async Task<OperationResult> DeactivateLicenseAsync()
    {
        try
        {
            if (!IsActivated || string.IsNullOrEmpty(_licenseData.LicenseKey))
            {
                LogOperation("Deactivate", OperationResult.Failed,
                    "No active license to deactivate");
                return OperationResult.Failed;
            }

            LogOperation("Deactivate", OperationResult.Success,
                "Starting deactivation process");

            // Thử deactivate online
            var response = await _serverClient.DeactivateLicenseAsync(
                _licenseData.LicenseKey);

            if (response.Success)
            {
                // Reset license data
                ResetLicenseData();
                // ResetLicenseData replaced the object, so this saves the cleared state with a
                // freshly computed MachineId.
                SaveLicenseData();

                LogOperation("Deactivate", OperationResult.Success,
                    "License deactivated successfully");

                return OperationResult.Success;
            }
            else
            {
                // Tạo deactivation ID cho email deactivation
                _licenseData.DeactivationId = GenerateDeactivationId();
                // Pending is not Active, so a repeated DeactivateLicenseAsync is refused until the
                // state changes.
                _licenseData.Status = LicenseStatus.DeactivationPending;
                SaveLicenseData();

                // The id goes into both the description text and the entry's DeactivationId field.
                LogOperation("Deactivate", OperationResult.Failed,
                    $"Deactivation failed. Email deactivation ID: {_licenseData.DeactivationId}",
                    _licenseData.DeactivationId);

                return OperationResult.Failed;
            }
        }
        catch (Exception ex) when (IsNetworkException(ex))
        {
            // Tạo deactivation ID cho email deactivation
            _licenseData.DeactivationId = GenerateDeactivationId();
            // Same pending transition as a server refusal, but the result is NetworkError so
            // callers can tell the two cases apart.
            _licenseData.Status = LicenseStatus.DeactivationPending;
            SaveLicenseData();

            LogOperation("Deactivate", OperationResult.NetworkError,
                $"Network error. Email deactivation ID: {_licenseData.DeactivationId}",
                _licenseData.DeactivationId);

            return OperationResult.NetworkError;
        }
        catch (Exception ex)
        {
            LogOperation("Deactivate", OperationResult.ServerError,
                $"Server error during deactivation: {ex.Message}");
            return OperationResult.ServerError;
        }
    }

    /// <summary>
    /// Proceeds only if the license is pending and the id equals the stored one exactly (ordinal
    /// comparison). Every exception, network or not, is reported as ServerError, and any failure
    /// keeps the pending state for another try.
    /// </summary>
    public async Task<OperationResult> DeactivateByEmailAsync(string deactivationId)
    {
        try
        {
            if (_licenseData.Status != LicenseStatus.DeactivationPending ||
                _licenseData.DeactivationId != deactivationId)
            {
                LogOperation("DeactivateByEmail", OperationResult.Failed,
                    "Invalid deactivation ID or license not in pending state");
                return OperationResult.Failed;
            }

            var response = await _serverClient.DeactivateByEmailAsync(deactivationId);

            if (response.Success)
            {
                ResetLicenseData();
                SaveLicenseData();

                LogOperation("DeactivateByEmail", OperationResult.Success,
                    "License deactivated via email successfully");

                return OperationResult.Success;
            }
            else
            {
                LogOperation("DeactivateByEmail", OperationResult.Failed,
                    $"Email deactivation failed: {response.Message}");
                return OperationResult.Failed;
            }
        }
        catch (Exception ex)
        {
            LogOperation("DeactivateByEmail", OperationResult.ServerError,
                $"Error during email deactivation: {ex.Message}");
            return OperationResult.ServerError;
        }
    }

    // Phương thức check deactivation status (có thể gọi từ external system)
    public void CheckDeactivationStatus(string deactivationId, OperationResult status)
    {
        // Only the id is compared. A status other than Success just logs and keeps the current
        // state, and a non-matching id is ignored without a log entry.
        if (_licenseData.DeactivationId == deactivationId)
        {
            if (status == OperationResult.Success)
            {
                ResetLicenseData();
                SaveLicenseData();

                LogOperation("DeactivationStatusCheck", OperationResult.Success,
                    "Deactivation via email completed successfully");
            }
            else
            {
                LogOperation("DeactivationStatusCheck", status,
                    "Deactivation via email failed", deactivationId);
            }
        }
    }

    /// <summary>
    /// Builds a new object rather than clearing fields: key, ids and dates return to defaults and
    /// the constructor recomputes MachineId.
    /// </summary>
    private void ResetLicenseData()
    {
        _licenseData = new LicenseData
        {
            Status = LicenseStatus.Inactive
        };
    }

    /// <summary>
    /// Produces DEACT-, the 32 hex digits of a new GUID without hyphens, a hyphen, then the UTC
    /// date as yyyyMMdd.
    /// </summary>
    private string GenerateDeactivationId()
    {
        return $"DEACT-{Guid.NewGuid():N}-{DateTime.UtcNow:yyyyMMdd}";
    }

    /// <summary>
    /// TaskCanceledException is included because HttpClient reports request timeouts that way; it
    /// also matches explicit cancellation.
    /// </summary>
    private bool IsNetworkException(Exception ex)
    {
        return ex is HttpRequestException ||
               ex is System.Net.WebException ||
               ex is TaskCanceledException ||
               ex is TimeoutException;
    }

    /// <summary>
    /// Each call appends one formatted LicenseLogEntry line under the lock. If that fails, two
    /// console lines are written instead, and these omit the DeactivationId.
    /// </summary>
    private void LogOperation(string operation, OperationResult status,
        string description, string deactivationId = null)
    {
        try
        {
            lock (_lock)
            {
                var logEntry = new LicenseLogEntry(operation, status, description, deactivationId);
                File.AppendAllText(_logFilePath, logEntry + Environment.NewLine);
            }
        }
        catch (Exception ex)
        {
            // Fallback to console log if file logging fails
            Console.WriteLine($"Logging failed: {ex.Message}");
            Console.WriteLine($"[{DateTime.UtcNow}] {operation} | Status: {status} | Description: {description}");
        }
    }

    /// <summary>
    /// Errors reuse the normal log, with operation "Error in &lt;method&gt;" and status Failed.
    /// </summary>
    private void LogError(string method, string error)
    {
        LogOperation($"Error in {method}", OperationResult.Failed, error);
    }

    /// <summary>
    /// Any read error returns a fixed message instead of throwing; the read does not take the lock.
    /// </summary>
    public string GetLogContents()
    {
        try
        {
            return File.Exists(_logFilePath) ?
                File.ReadAllText(_logFilePath) : "No log file found.";
        }
        catch
        {
            return "Unable to read log file.";
        }
    }

    /// <summary>
    /// Truncates the file rather than deleting it. If that fails, the error is appended to the same
    /// file, and if that append also fails LogOperation falls back to the console.
    /// </summary>
    public void ClearLog()
    {
        try
        {
            File.WriteAllText(_logFilePath, string.Empty);
        }
        catch (Exception ex)
        {
            LogError("ClearLog", ex.Message);
        }
    }
}

// Lớp lưu trữ dữ liệu license
[Serializable]
public class LicenseData
{
    /// <summary>
    /// System.Text.Json writes these public properties; Status is stored as its number because no
    /// enum converter is configured.
    /// </summary>
    public string LicenseKey { get; set; }
    public LicenseStatus Status { get; set; }
    public DateTime ActivationDate { get; set; }
    public DateTime ExpiryDate { get; set; }
    public string ActivationId { get; set; }
    public string DeactivationId { get; set; }
    public string MachineId { get; set; }

    /// <summary>
    /// On load the deserializer runs this constructor first and then overwrites MachineId with the
    /// stored value if the JSON has one, so a saved id wins.
    /// </summary>
    public LicenseData()
    {
        MachineId = $"{Environment.MachineName}_{Environment.UserName}";
    }
}

// Giao diện cho License Server Client
public interface ILicenseServerClient
{
    Task<ActivationResponse> ActivateLicenseAsync(string licenseKey);
    Task<DeactivationResponse> DeactivateLicenseAsync(string licenseKey);
    Task<DeactivationResponse> DeactivateByEmailAsync(string deactivationId);
}

// Mock implementation cho testing
public class MockLicenseServerClient : ILicenseServerClient
{
    /// <summary>
    /// One shared Random drives every simulated outcome.
    /// </summary>
    private readonly Random _random = new Random();

    public async Task<ActivationResponse> ActivateLicenseAsync(string licenseKey)
    {
        await Task.Delay(1000); // Simulate network delay

        // Next(100) yields 0 to 99, so 21 to 99 succeed: 79 of 100 values.
        var success = _random.Next(100) > 20; // 80% success rate

        // Expiry is set a year ahead even when Success is false; the service ignores it in that
        // case.
        return new ActivationResponse
        {
            Success = success,
            Message = success ? "Activation successful" : "Invalid license key",
            ExpiryDate = DateTime.UtcNow.AddYears(1),
            ActivationId = success ? $"ACT-{Guid.NewGuid():N}" : null
        };
    }

    public async Task<DeactivationResponse> DeactivateLicenseAsync(string licenseKey)
    {
        await Task.Delay(1000);

        // Values 31 to 99 succeed, 69 of 100. A failed response carries its own id, which the
        // service does not read.
        var success = _random.Next(100) > 30; // 70% success rate
        return new DeactivationResponse

        {
            Success = success,
            Message = success ? "Deactivation successful" :
                     "Deactivation failed on server",
            DeactivationId = success ? null : $"DEACT-{Guid.NewGuid():N}"
        };
    }

    /// <summary>
    /// Always succeeds after the delay, whatever id is passed; the service checks the id before
    /// making this call.
    /// </summary>
    public async Task<DeactivationResponse> DeactivateByEmailAsync(string deactivationId)
    {
        await Task.Delay(1000);

        return new DeactivationResponse
        {
            Success = true,
            Message = "Deactivated via email successfully",
            DeactivationId = deactivationId
        };
    }
}
