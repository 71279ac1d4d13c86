/*
 * Result of an online or email deactivation call; the service reads only Success and Message.
 */
namespace NCheck.Licensing.Service;

public class DeactivationResponse
{
    public bool Success { get; set; }
    public string Message { get; set; }
    public string DeactivationId { get; set; }
}
