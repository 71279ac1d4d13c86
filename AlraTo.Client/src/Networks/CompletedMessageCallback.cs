using System;

namespace AlraTo.Client.Networks
{
    // 클라이언트 TCP 통신 Handler 내부 사용
    public delegate void CompletedMessageCallback(ArraySegment<Byte> buffer);
}
