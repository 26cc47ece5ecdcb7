/*
 * Base for request messages: gives each instance a new RequestId (protobuf member 1) and records
 * whether that id was later assigned explicitly.
 */
using System;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]
    public abstract class BaseRequestMessage : IRequestMessage
    {
        private Guid requestId = Guid.NewGuid();

        private bool idIsManual = false;

        [ProtoMember(1)]
        public Guid RequestId
        {
            get { return requestId; }
            set
            {
                requestId = value;
                // Any assignment marks the id as manual, even one that assigns the same value
                // again; the default generated at construction never sets the flag.
                idIsManual = true;
            }
        }

        public bool IdIsManual
        {
            get { return idIsManual; }
        }
    }
} 
