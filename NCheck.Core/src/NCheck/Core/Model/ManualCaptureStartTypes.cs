/*
 * Manual capture start choices, numbered 0 and 1 by position.
 */
namespace NCheck.Core.Model
{
    public enum ManualCaptureStartTypes
    {
        CHECK_IN_CHECKOUT_SELECTION,
        SELECT_START_BUTTON
    }
}
