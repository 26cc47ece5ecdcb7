/*
 * Tags a message class with its type id, stored as an object. A serializer registers the class
 * only when the value is of its own id type.
 */
namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf
{
    using System;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ProtoBufMessageAttribute : Attribute
    {
        private readonly object type;

        public ProtoBufMessageAttribute(object type)
        {
            this.type = type;
        }

        public object Type
        {
            get
            {
                return this.type;
            }
        }
    }
}
