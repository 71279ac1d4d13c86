namespace Neurotec.NCheck.PeripheralSDK
{
    /// <summary>
    /// Defines different types of data captured by NCheck MI service.
    ///
    /// Status: Implemented but maybe extended in the future.
    /// </summary>
    public enum CaptureDataType
    {
        DEFAULT = 0,
        FINGERPRINT = 1,
        FACE = 2,
        IRIS = 3,
        USERNAME = 4,
        BARCODE = 5,
        RFID = 6,
        PASSWORD = 7,
        PIN = 8,
        JSON = 100,
        PREVIEW = 101,
        ERROR = 1000,
    }

    /// <summary>
    /// Defines which types of display(notify) message.
    ///
    /// Status: Implemented but maybe extended in the future.
    /// </summary>
    public enum DisplayMessageType
    {
        INFO = 0,
        WARNING = 1,
        ERROR = 2,
    }

    /// <summary>
    /// Defines which types of Capture Device Status.
    ///
    /// Status: Implemented but maybe extended in the future.
    /// </summary>
    public enum CaptureDeviceStatus
    {
        DISCONECTED = 0,
        NOT_READY = 1,
        READY = 2,
        CAPTURING = 3
    }
}
