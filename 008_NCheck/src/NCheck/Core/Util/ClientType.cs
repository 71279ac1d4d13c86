namespace NCheck.Core.Util
{
    namespace URLUtils
    {
        public enum ClientType
        {
            STANDARD,
            SURVEILLANCE,
            Mobile

        }
    }
}
