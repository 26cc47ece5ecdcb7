/*
 * Plain mutable holder for one set of order parameters, implementing IOrderParametersInfo with
 * auto-properties only. Clone returns a memberwise copy as a new buffer, and Apply copies all
 * fifteen properties from any other IOrderParametersInfo into this one, so a buffer can be
 * overwritten wholesale from another source.
 */
using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.ClientTerminal.Part.SendOrderControl;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    public class OrderParametersBuffer : IOrderParametersInfo
    {
        public string Ticker { get; set; }
        
        public Guid SegmentId { get; set; }

        public decimal LotSize { get; set; }

        public decimal SharePriceIncrement { get; set; }

        public int PriceDecimals { get; set; }

        public long Qty { get; set; }

        public decimal LotQty { get; set; }

        public long DisplayQty { get; set; }

        public decimal LotDisplayQty { get; set; }

        public decimal SharePrice { get; set; }

        public decimal ShareStopPrice { get; set; }

        public OrderType OrderType { get; set; }

        public Side Side { get; set; }

        public string Destination { get; set; }

        public string Account { get; set; }

        /// <summary>
        /// MemberwiseClone copies each field of this buffer one by one into a new object;
        /// reference-typed values such as the strings are shared, not duplicated.
        /// </summary>
        public IOrderParametersInfo Clone()
        {
            return (IOrderParametersInfo) MemberwiseClone();
        }

        /// <summary>
        /// Overwrites every property, so after the call this buffer reads the same as data; data
        /// must not be null.
        /// </summary>
        public void Apply(IOrderParametersInfo data)
        {
            Ticker = data.Ticker;
            SegmentId = data.SegmentId;
            LotSize = data.LotSize;
            SharePriceIncrement = data.SharePriceIncrement;
            PriceDecimals = data.PriceDecimals;
            Qty = data.Qty;
            LotQty = data.LotQty;
            DisplayQty = data.DisplayQty;
            LotDisplayQty = data.LotDisplayQty;
            SharePrice = data.SharePrice;
            ShareStopPrice = data.ShareStopPrice;
            OrderType = data.OrderType;
            Side = data.Side;
            Destination = data.Destination;
            Account = data.Account;
        }

    }
}
