/*
 * Raised when bytes cannot be turned into a message of a given type; it keeps that type and the
 * underlying cause.
 */
using System;

namespace Jalvivex.Common.Transport.Bus.ChannelProxy
{
    public class DeserializationException : Exception
    {
        private readonly Type type;

        public DeserializationException(Type type, Exception innerException)
            : base("Unable to deserialize a message of type " + type, innerException)
        {
            this.type = type;
        }

        public Type Type => type;
    }
}
