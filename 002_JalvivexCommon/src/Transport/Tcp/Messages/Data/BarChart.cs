/*
 * Protobuf OHLC bar for one symbol and time, with volume, interval and a CentsFromExtr value.
 * CloneWithSymbol makes a copy of a bar under another symbol name.
 */
using System;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    [ProtoContract]
    public class BarChart
    {
        public BarChart() { }

        /// <summary>
        /// This sets every field except Interval and CentsFromExtr, which keep their defaults until
        /// they are assigned separately.
        /// </summary>
        public BarChart(DateTime moment, Double open, Double high, Double low, Double close, Int64 volume, String sym)
        {
            Time = moment;
            Open = open;
            High = high;
            Low = low;
            Close = close;
            Volume = volume;
            Symbol = sym;
        }
        [ProtoMember(1)]
        public Double Open { get; set; }
        [ProtoMember(2)]
        public Double High { get; set; }
        [ProtoMember(3)]
        public Double Low { get; set; }
        [ProtoMember(4)]
        public Double Close { get; set; }
        [ProtoMember(5)]
        public Int64 Volume { get; set; }
        [ProtoMember(6)]
        public ChartIntervals Interval { get; set; }
        [ProtoMember(7)]
        public DateTime Time { get; set; }
        [ProtoMember(8)]
        public String Symbol { get; set; }

        [ProtoMember(9)]
        public double CentsFromExtr { get; set; }

        public override string ToString()
        {
            return $"[Symbol={Symbol}, 0={Open}, H={High}, L={Low}, C={Close}, Volume={Volume}, DateTime={Time}]";
        }

        public BarChart CloneWithSymbol(string symbol)
        {
            // MemberwiseClone makes a shallow copy, but every member is a value type or an
            // immutable string. Changing the copy therefore never affects the original bar.
            BarChart copy = (BarChart) MemberwiseClone();
            copy.Symbol = symbol;
            return copy;
        }
    }
}
