/*
 * Describes a server found by discovery as a protobuf message: its address, port, capability
 * names, login and byte-order flag, with value equality and a log-friendly ToString. ServerLogin
 * takes no part in Equals or GetHashCode, so two entries that differ only in login compare equal.
 */
using Jalvivex.Common.Utils.Extensions;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Discovery
{
    [ProtoContract]
    public class ServerInfo
    {
        [ProtoMember(1)]
        public string Address { get; set; }

        [ProtoMember(2)]
        public int Port { get; set; }

        [ProtoMember(3)]
        public string[] Capabilities { get; set; }

        [ProtoMember(4)]
        public string ServerLogin { get; set; }

        [ProtoMember(5)]
        public bool UseBigEndian { get; set; }

        /// <summary>
        /// Assumes other is non-null; it is reached only from Equals(object), after the null and
        /// type checks.
        /// </summary>
        private bool Equals(ServerInfo other)
        {
            return string.Equals(Address, other.Address)
                   && Port == other.Port
                   && UseBigEndian == other.UseBigEndian
                   && Equals(Capabilities, other.Capabilities);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ServerInfo)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each field is folded in by multiplying the running hash by 397 and XOR-ing in
                // the next value, with overflow wrapping under unchecked; a null address or
                // capability list adds 0.
                int hashCode = Address?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ Port;
                hashCode = (hashCode * 397) ^ (UseBigEndian ? 1 : 0);
                hashCode = (hashCode * 397) ^ (Capabilities?.GetHashCode() ?? 0);
                return hashCode;
            }
        }

        public override string ToString()
        {
            // A null array prints as <empty>, whereas an empty array still goes through
            // SafeSurroundAndJoin.
            var capabilitiesString = Capabilities == null
                ? "<empty>"
                : Capabilities.SafeSurroundAndJoin(", ", "[", "]");
            
            return $"Address: {Address}, " +
                   $"Port: {Port}, " +
                   $"UseBigEndian: {UseBigEndian}, " +
                   $"Capabilities: {capabilitiesString}, " +
                   $"ServerLogin: {ServerLogin}";
        }
    }
}
