/*
 * Immutable event data carrying an order id and a reject message, both fixed in the constructor
 * and exposed through read-only properties. Either may be null if the raiser passes null.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.SendOrderControl
{
    public class SendOrderEventArgs : EventArgs
    {
        private readonly string orderId;
        private readonly string rejectMessage;

        public SendOrderEventArgs(string orderId, string rejectMessage)
        {
            this.orderId = orderId;
            this.rejectMessage = rejectMessage;
        }

        public string OrderId
        {
            get
            {
                return orderId;
            }
        }

        public string RejectMessage
        {
            get
            {
                return rejectMessage;
            }
        }
    }
}
