namespace AlraTo.Client.Enums
{
    /// <summary>
    /// 얼굴 획득 보조 센서에 대한 인식 타입
    /// </summary>
    public enum FaceSubID
    {
        FarOff = 0,
        FarOn = 1,
        NearOff = 2,
        NearOn = 3,
    }
}
