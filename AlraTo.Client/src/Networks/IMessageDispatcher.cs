using System;

namespace AlraTo.Client.Networks
{
    /// <summary>
    /// 클라이어트 TCP 통신 Handler 내부 사용
    /// </summary>
    internal interface IMessageDispatcher
    {
        /// <summary>
        /// 메지시 디스패치
        /// </summary>
        void on_message(UserToken user, ArraySegment<byte> buffer);
    }
}
