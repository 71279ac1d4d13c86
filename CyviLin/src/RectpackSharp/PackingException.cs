/*
 * A custom exception type whose three constructors pass the message and the inner exception
 * straight to Exception.
 */
using System;

namespace RectpackSharp
{
    public class PackingException : Exception {
        public PackingException() : base() { }
        public PackingException(string message) : base(message) { }
        public PackingException(string message, Exception innerException) : base(message, innerException) { }
    }
}
