namespace AlraTo.Client.Networks
{
    // 클라이언트 TCP 통신 Handler 내부 사용
    internal interface IPeer
    {
        void on_message(DataPacket msg);
        void on_removed();
        void Send(DataPacket msg);
        void Disconnect();
    }
}
