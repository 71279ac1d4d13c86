namespace AlraTo.Client.Enums
{
    /// <summary>
    /// 얼굴 획득 보조 센서 버전에 따른 이미지 타입
    /// </summary>
    public enum FMXFace
    {
        FarOffFace = 0,
        FarOnFace = 1,
    }
}
