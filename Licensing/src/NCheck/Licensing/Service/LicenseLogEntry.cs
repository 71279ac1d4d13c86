/*
 * Builds one line of the license log. The constructor stamps the current UTC time, turns the
 * result enum into its name and records the machine and user, and ToString joins everything into a
 * single pipe-separated line that LicenseServiceEx2 appends to its log file.
 */
using System;

namespace NCheck.Licensing.Service;

public class LicenseLogEntry
{
    public DateTime Timestamp { get; set; }
    public string Operation { get; set; }
    public string Status { get; set; }
    public string Description { get; set; }
    public string DeactivationId { get; set; }
    public string MachineId { get; set; }

    public LicenseLogEntry(string operation, OperationResult status, string description, string deactivationId = null)
    {
        Timestamp = DateTime.UtcNow;
        Operation = operation;
        Status = status.ToString();
        Description = description;
        DeactivationId = deactivationId;
        // Machine and user name joined by an underscore, e.g. HOST_user; the same format
        // LicenseData uses for its MachineId.
        MachineId = GetMachineIdentifier();
    }

    private string GetMachineIdentifier()
    {
        // Lấy thông tin máy để ghi log
        string machineName = Environment.MachineName;
        string userName = Environment.UserName;
        return $"{machineName}_{userName}";
    }

    public override string ToString()
    {
        // The trailing UTC text in the format is copied as is; a null or empty DeactivationId
        // prints as N/A.
        return $"[{Timestamp:yyyy-MM-dd HH:mm:ss UTC}] {Operation} | " +
               $"Status: {Status} | " +
               $"DeactivationID: {(string.IsNullOrEmpty(DeactivationId) ? "N/A" : DeactivationId)} | " +
               $"Description: {Description} | " +
               $"Machine: {MachineId}";
    }
}
