/*
 * Holds a double amount tied to a market. The amount is rounded on construction to 8 decimal
 * places when IsLotSizeConvertable is true for the market and to 6 otherwise. Arithmetic across
 * different markets throws, each result is rounded again, and equality compares the rounded amount
 * and the market.
 */
using System;
using Jalvivex.Config.Enums;
using Jalvivex.Common.Utils;

namespace Jalvivex.Common.Domain
{
    public struct Money : IEquatable<Money>
    {
        private readonly double value;
        private readonly MajorMarkets market;

        private static int GetDigits(MajorMarkets market)
        {
            if (market.IsLotSizeConvertable())
            {
                return 8;
            }
            else
            {
                return 6;
            }
        }

        public Money(double value, MajorMarkets market)
        {
            // Math.Round defaults to round-half-to-even; with 6 digits, 1.23456789 becomes
            // 1.234568.
            this.value = Math.Round(value, GetDigits(market));
            this.market = market;
        }

        public double Value { get { return value; } }
        public MajorMarkets Market { get { return market; } }

        public static Money operator +(Money a, Money b)
        {
            // Different markets throw instead of converting; the result passes through the
            // constructor and is rounded again.
            if (a.market != b.market)
            {
                throw new Exception($"Money mismatch {a.market} and {b.market}");
            }
            return new Money(a.value + b.value, a.market);
        }

        public static Money operator -(Money a, Money b)
        {
            if (a.market != b.market)
            {
                throw new Exception($"Money mismatch {a.market} and {b.market}");
            }
            return new Money(a.value - b.value, a.market);
        }

        public override int GetHashCode()
        {
            // Hashes the amount only; values that are equal under Equals also have equal amounts,
            // so they still hash alike.
            return value.GetHashCode();
        }

        public bool Equals(Money other)
        {
            return value == other.value && market == other.Market;
        }

        public override bool Equals(object obj)
        {
            return obj is Money && Equals((Money)obj);
        }
    }
    public static class MoneyExtensions
    {
        public static Money ToMoney(this double value, MajorMarkets market)
        {
            return new Money(value, market);
        }
        public static Money ToMoney(this double value, string symbol)
        {
            // The market comes from the symbol through GetMarket.
            return new Money(value, symbol.GetMarket());
        }
    }
}
