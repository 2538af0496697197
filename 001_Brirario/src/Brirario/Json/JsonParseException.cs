/*
 * Exception that only passes a message, and optionally an inner exception, on to System.Exception.
 */
using System;

namespace Brirario.Json
{
    public class JsonParseException : Exception
    {
        public JsonParseException(string message)
            : base(message) { }
        public JsonParseException(string message, Exception inner)
            : base(message, inner) { }
    }
}
