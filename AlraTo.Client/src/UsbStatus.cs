/*
 * Internal USB states, numbered in order: Close 0, Open 1, Active 2, FwUpload 3.
 */
namespace AlraTo.Client
{
    enum UsbStatus
    {
        Close,
        Open,
        Active,
        FwUpload
    }
}
