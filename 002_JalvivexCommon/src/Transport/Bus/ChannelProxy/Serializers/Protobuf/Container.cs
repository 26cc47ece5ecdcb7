/*
 * Protobuf envelope pairing a message-type id (field 1) with a serialized body (field 2), and
 * comparing two containers by value.
 */
using System.Linq;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf
{
    [ProtoContract]
    public class Container<TMessageType>
    {
        [ProtoMember(1)]
        public TMessageType Type { get; set; }

        [ProtoMember(2)]
        public byte[] Body { get; set; }

        public override string ToString()
        {
            return $"Container[MessageType={this.Type}, BodyPayloadSize={this.Body.Length}]";
        }

        /// <summary>
        /// Bodies compare by content: two nulls or the same array are equal, one null against a
        /// non-null is not, and otherwise SequenceEqual compares the bytes.
        /// </summary>
        public bool Equals(Container<TMessageType> other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return other.Type.Equals(this.Type)
                && (other.Body == this.Body || (other.Body != null && this.Body != null && other.Body.SequenceEqual(this.Body)));
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires an exact type match, so an instance of a derived class never equals a
            // Container.
            if (obj.GetType() != typeof(Container<TMessageType>))
            {
                return false;
            }

            return this.Equals((Container<TMessageType>)obj);
        }

        /// <summary>
        /// The body adds only its length, which keeps the hash consistent with Equals, because
        /// bodies with equal content have equal lengths.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return (this.Type.GetHashCode() * 397) ^ (this.Body != null ? this.Body.Length : 0);
            }
        }
    }
}
