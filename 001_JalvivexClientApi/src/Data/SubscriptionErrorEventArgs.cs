/*
 * Base event data for a failed subscription: it fixes the ticker and data type at construction,
 * and each subclass supplies its own localized explanation through GetMessage.
 */
using System;

using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientApi.Data
{
    public abstract class SubscriptionErrorEventArgs : EventArgs
    {
        protected SubscriptionErrorEventArgs(string ticker, DataTypes dataType)
        {
            Ticker = ticker;
            DataType = dataType;
        }

        public string Ticker { get; private set; }

        public DataTypes DataType { get; private set; }

        public abstract LocalizedString GetMessage();
    }
}
