/*
 * Defines the byte width of each header field for the packet layout. The widths sum to
 * HEADER_SIZE, which DataPacket uses as the body offset and as the minimum buffer size.
 */
namespace AlraTo.Client.Networks
{

    // [Packet]
    // 1 byte    : Protocol      (reserved)
    // 1 byte    : Encrypt       (reserved)
    // 4 bytes   : Command       (세션키 혹은 명령어)
    // 4 bytes   : Data Length   (데이터 총 길이)
    // 2 bytes   : Reserved
    // ~ Data
    class SocketDefines
    {
        public const byte PROTOCOL = 1;
        public const byte ENCRYPT = 1;
        public const byte COMMAND = 4;
        public const byte DATA_LENGTH = 4;
        public const byte RESERVED = 2;

        /// <summary>
        /// The sum is 1 + 1 + 4 + 4 + 2 = 12. It is computed once when the type is initialized.
        /// </summary>
        public static readonly int HEADER_SIZE = SocketDefines.PROTOCOL +
                                          SocketDefines.ENCRYPT +
                                          SocketDefines.COMMAND +
                                          SocketDefines.DATA_LENGTH +
                                          SocketDefines.RESERVED;
    }
}
