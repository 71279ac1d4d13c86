namespace AlraTo.Client.Enums
{
    /// <summary>
    /// 리더기로 파일 업로드 시 파일 유형에 대한 Enumeration 정의
    /// </summary>
    public enum UploadFile
    {
        LeftIris = 0, 
        RightIris, 
        IrisFace, 
        FarOffFace, 
        FarOnFace, 
        NearOffFace, 
        NearOnFace, 

        EnrollLogo,
        ScreenSaverLogo, 

        JobCodeList,
        TimeSchedule,
        Holiday,
        ShiftSchedule,
        TNASchedule,

        CustomImage,
        CustomSound,

        RFID_Firmware,
        EFIO_Firmware,

        Unknown
    }
}
