using System.Collections.Generic;

namespace AlraTo.Client.Networks
{
    /// <summary>
    /// 클라이언트 TCP 통신 Handler 내부 사용
    /// </summary>
    internal interface ILogicQueue
    {
        void enqueue(DataPacket msg);
        Queue<DataPacket> get_all();
    }
}
