/*
 * Reports a message whose type could not be resolved. One constructor records the type as an
 * object in Type, the other records it as a name in TypeName, and whichever of the two is not
 * filled stays null.
 */
using System;

namespace Jalvivex.Common.Transport.Bus.ChannelProxy
{
    public class UnknownMessageTypeException : Exception
    {
        public object Type { get; private set; }
        public Type ObjectType { get; private set; }
        public string TypeName { get; private set; }

        public UnknownMessageTypeException(object type)
            : base("Unknown message type " + type)
        {
            Type = type;
        }

        public UnknownMessageTypeException(string typeName)
            : base("Unknown message type " + typeName)
        {
            TypeName = typeName;
        }
    }
}
