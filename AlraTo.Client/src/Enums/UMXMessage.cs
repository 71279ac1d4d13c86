namespace AlraTo.Client.Enums
{
    /// <summary>
    /// 획득 과정에서 특정 상태가 감지되는 경우 Guide Text에 출력되는 Message에 대한 구간(ex. 안경을 벗어 주세요.)
    /// </summary>
    public enum UMXMessage
    {
        UMXCAM_MESSAGE_NONE = 0,
        UMXCAM_MESSAGE_MOVE_DOWN,
        UMXCAM_MESSAGE_MOVE_UP,
        UMXCAM_MESSAGE_OPEN_EYES_WIDE,
        UMXCAM_MESSAGE_TAKE_OFF_GLASSES
    }
}
