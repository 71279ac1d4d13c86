namespace AlraTo.Client.Enums
{
    /// <summary>
    /// TemporaryOpen is shown as Operation in the UI, per its own comment.
    /// </summary>
    public enum DeviceOperationStatus
    {
        //문이 열렸을 때.
        Unlock = 0,

        //문이 닫혔을 때.
        Lock = 1,

        //정상 운영 중
        Operation = 2,

        /// <summary>
        /// 특정 시간 이후 종료 예정
        /// UI 상에서 표시는 Operation
        /// </summary>
        TemporaryOpen = 3,      

        /// <summary>
        /// No status read yet.
        /// </summary>
        Idle = -1,
    }
}
