namespace AlraTo.Client.Enums
{
    /// <summary>
    /// 획득 과정에서 보여지는 원형에 대한 구간
    /// </summary>
    public enum UMXFace
    {
        FarOffFace = 0,
        FarOnFace = 1,
        NearOffFace = 2,
        NearOnFace = 3,
        UpOffFace = 4, 
        UpOnFace = 5,
    }
}
