/*
 * Result a license server client returns for activation; on success the service copies ExpiryDate
 * and ActivationId into its stored state.
 */
using System;

namespace NCheck.Licensing.Service;

public class ActivationResponse
{
    public bool Success { get; set; }

    public string Message { get; set; }

    public DateTime ExpiryDate { get; set; }

    public string ActivationId { get; set; }
}
