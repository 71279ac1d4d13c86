namespace AlraTo.Client.Enums
{
    /// <summary>
    /// 획득 과정에서 서버로 업로드되는 이미지에 대한 구간
    /// </summary>
    public enum UMXImage
    {
        LeftIris = 0,
        RightIris = 1,
        IrisFace = 2, 
        FarOffFace = 3, 
        FarOnFace = 4, 
        NearOffFace = 5, 
        NearOnFace = 6,
    }
}
