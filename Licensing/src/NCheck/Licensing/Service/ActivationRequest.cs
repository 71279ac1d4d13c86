/*
 * Data shape for an activation request: license key, machine id and timestamp.
 */
using System;

namespace NCheck.Licensing.Service;

public class ActivationRequest
{
    public string LicenseKey { get; set; }
    public string MachineId { get; set; }
    public DateTime Timestamp { get; set; }
}
