/*
 * Report filters; Any is -1, so WhiteList starts at 0.
 */
namespace NCheck.Core.Model
{
    public enum EventReportFilterType
    {
        Any = -1,
        WhiteList,
        BlackList,
        CloseMatch,
        Unidentified,
        VerificationFailed,
    }
}
