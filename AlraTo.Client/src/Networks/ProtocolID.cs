namespace AlraTo.Client.Networks
{
    /// <summary>
    /// 클라이언트 TCP 통신 Handler 내부 사용
    /// </summary>
    internal enum ProtocolID : byte
    {
        CONNECT_REQ,
        CONNECT_ACK,
        MSG_REQ,
        MSG_ACK,
        START_HEARTBEAT,
        UPDATE_HEARTBEAT,
        CLOSE_REQ,
        CLOSE_ACK,

        END
    }
}
