/*
 * Gives a protobuf contract class the subtype number that ProtobufSetup registers on its nearest
 * protobuf base class.
 */
namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf
{
    using System;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class IncludeBaseClassAttribute : Attribute
    {
        private readonly int id;

        public IncludeBaseClassAttribute(int id)
        {
            // Ids of 10000 or lower are rejected, so 10001 is the smallest accepted.
            if (id <= 10000)
            {
                throw new ArgumentOutOfRangeException(nameof(id), id, "id should be greater than 10000");
            }

            this.id = id;
        }

        public int Id
        {
            get
            {
                return this.id;
            }
        }
    }
}
