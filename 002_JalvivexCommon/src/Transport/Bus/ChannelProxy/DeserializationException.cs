using System;

namespace Jalvivex.Common.Transport.Bus.ChannelProxy
{
    /// <summary>
    /// ServerProxy catches this, logs it and drops the incoming message.
    /// </summary>
    public class DeserializationException : Exception
    {
        private readonly Type type;
        public Type Type => type;
    }
}
