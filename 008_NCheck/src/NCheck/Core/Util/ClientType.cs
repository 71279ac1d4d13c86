namespace NCheck.Core.Util
{
    namespace URLUtils
    {
        public enum ClientType
        {
            STANDARD,
            SURVEILLANCE,
            COMMAND_CENTER,
            Mobile

        }
    }
}
