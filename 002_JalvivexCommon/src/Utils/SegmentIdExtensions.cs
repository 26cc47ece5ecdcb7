/*
 * Converts between trading markets, the fixed segment GUIDs that identify them, and the pair of
 * major market and trading mode each market stands for. A static table gives one GUID per market,
 * and a reversed copy built from it serves GUID lookups, so both directions stay in step when the
 * table changes. Every market other than Unknown has a Real and a Demo variant that both map to
 * one major market. ToMajorMarket and ToTradingMode split a market into that pair, and
 * ToTradingMarket(MajorMarkets, TradingMode) joins it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Config.Enums;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Common.Utils
{
    public static class SegmentIdExtensions
    {
        /// <summary>
        /// Every TradingMarkets value that must convert to or from a GUID needs an entry here,
        /// because the reversed dictionary below is built from this one.
        /// </summary>
        private static readonly Dictionary<TradingMarkets, Guid> TradingMarketSegmentIds = new Dictionary<TradingMarkets, Guid>
            {
                { TradingMarkets.RealVIRTUAL, new Guid("{B94CFA24-635A-4C8C-BA53-1AE088BE0BDD}") },
                { TradingMarkets.RealUSMARKET, new Guid("{7640EA41-2B27-4FA4-AF14-238299DC9348}") },
                { TradingMarkets.RealUTEX, new Guid("{321CCC32-532E-40D5-40D5-2CC077AE0BFF}") },
                { TradingMarkets.RealUTEXUSDT, new Guid("{222CCC32-532E-40D5-40D5-333077AE0AAA}") },
                { TradingMarkets.RealUSUSDT, new Guid("{988A658E-5C77-44BC-8574-516292770161}") },
                { TradingMarkets.RealUSMID, new Guid("{988A658E-5C77-44BC-8574-516292770162}") },
                { TradingMarkets.DemoVIRTUAL, new Guid("{B94FBB24-635A-4C8C-BA53-1AE088BE0BDD}") },
                { TradingMarkets.DemoUSMARKET, new Guid("{764FBB41-2B27-4FA4-AF14-238299DC9348}") },
                { TradingMarkets.DemoUTEX, new Guid("{321AAA32-532E-40D5-40D5-2CC077AE0BFF}") },
                { TradingMarkets.DemoUTEXUSDT, new Guid("{222AAA32-532E-40D5-40D5-333077AE0AAA}") },
                { TradingMarkets.DemoUSUSDT, new Guid("{8B979D98-9EE5-4C08-98F5-78F1EC60EE99}") },
                { TradingMarkets.DemoUSMID, new Guid("{8B979D98-9EE5-4C08-98F5-78F1EC60EE98}") },
                { TradingMarkets.Unknown, new Guid("{C3A2F8B4-D40F-4EC7-804E-6422D9F5E6F5}") },
            };

        /// <summary>
        /// ToDictionary needs every GUID to be distinct; a repeated one would throw while the type
        /// initializes, and every member of this class would then fail with a
        /// TypeInitializationException.
        /// </summary>
        private static readonly Dictionary<Guid, TradingMarkets> SegmentTradingMarkets = TradingMarketSegmentIds.ToDictionary(p => p.Value, p => p.Key);

        public static Guid ToGuid(this TradingMarkets tradingMarket)
        {
            // A market missing from the table throws instead of returning a default GUID.
            if (!TradingMarketSegmentIds.TryGetValue(tradingMarket, out Guid segmentId))
                throw new NotImplementedException($"no mathing segment id for the market {tradingMarket}");

            return segmentId;
        }

        public static bool TryConvertToTradingMarket(this Guid segmentId, out TradingMarkets tradingMarket)
        {
            // An unknown GUID returns false and leaves the out value as default(TradingMarkets).
            return SegmentTradingMarkets.TryGetValue(segmentId, out tradingMarket);
        }

        public static bool TryConvertToMajorMarket(this Guid segmentId, out MajorMarkets market)
        {
            bool success = segmentId.TryConvertToTradingMarket(out TradingMarkets tradingMarket);
            // The market is computed even when the lookup failed, from default(TradingMarkets), so
            // only the returned bool says whether the GUID was known.
            market = tradingMarket.ToMajorMarket();
            return success;
        }

        public static MajorMarkets ToMajorMarket(this Guid segmentId)
        {
            // Unknown GUIDs throw here, while the Unknown market's own GUID succeeds and yields
            // MajorMarkets.Unknown.
            if (!segmentId.TryConvertToMajorMarket(out MajorMarkets market))
                throw new InvalidOperationException($"no matching market for the segment id {segmentId}");

            return market;
        }

        public static TradingMode ToTradingMode(this Guid segmentId)
        {
            // The Unknown market's GUID passes this check and maps to Simulation.
            if (!segmentId.TryConvertToTradingMarket(out TradingMarkets tradingMarket))
                throw new InvalidOperationException($"no matching market for the segment id {segmentId}");

            return tradingMarket.ToTradingMode();
        }

        public static TradingMarkets ToTradingMarket(this Guid segmentId)
        {
            // The lookup result is ignored, so an unrecognized GUID yields default(TradingMarkets)
            // rather than an exception.
            segmentId.TryConvertToTradingMarket(out TradingMarkets tradingMarket);
            return tradingMarket;
        }

        public static TradingMarkets ToTradingMarket(this MajorMarkets market, TradingMode mode)
        {
            // Unknown returns before the mode is checked, so it maps to TradingMarkets.Unknown
            // under any mode, even one the switch below would reject.
            if (market == MajorMarkets.Unknown)
            {
                return TradingMarkets.Unknown;
            }

            // For example, UTEX with Simulation returns DemoUTEX; a market missing from an inner
            // switch breaks out and reaches the throw at the end.
            switch (mode)
            {
                case TradingMode.RealMoney:
                    switch (market)
                    {
                        case MajorMarkets.USMARKET:
                            return TradingMarkets.RealUSMARKET;
                        case MajorMarkets.VIRTUAL:
                            return TradingMarkets.RealVIRTUAL;
                        case MajorMarkets.UTEX:
                            return TradingMarkets.RealUTEX;
                        case MajorMarkets.UTEXUSDT:
                            return TradingMarkets.RealUTEXUSDT;
                        case MajorMarkets.USUSDT:
                            return TradingMarkets.RealUSUSDT;
                        case MajorMarkets.USMID:
                            return TradingMarkets.RealUSMID;
                    }

                    break;
                case TradingMode.Simulation:
                    switch (market)
                    {
                        case MajorMarkets.USMARKET:
                            return TradingMarkets.DemoUSMARKET;
                        case MajorMarkets.VIRTUAL:
                            return TradingMarkets.DemoVIRTUAL;
                        case MajorMarkets.UTEX:
                            return TradingMarkets.DemoUTEX;
                        case MajorMarkets.UTEXUSDT:
                            return TradingMarkets.DemoUTEXUSDT;
                        case MajorMarkets.USUSDT:
                            return TradingMarkets.DemoUSUSDT;
                        case MajorMarkets.USMID:
                            return TradingMarkets.DemoUSMID;
                    }

                    break; 
                default:
                    throw new InvalidOperationException($"unexpected trading mode {mode}");
            }

            throw new InvalidOperationException($"unexpected market {market} with trading mode {mode}");
        }

        /// <summary>
        /// For every market listed here, ToTradingMarket(m.ToMajorMarket(), m.ToTradingMode())
        /// returns m again, Unknown included.
        /// </summary>
        public static MajorMarkets ToMajorMarket(this TradingMarkets tradingMarket)
        {
            switch (tradingMarket)
            {
                case TradingMarkets.Unknown:
                    return MajorMarkets.Unknown;
                case TradingMarkets.RealUSMARKET:
                case TradingMarkets.DemoUSMARKET:
                    return MajorMarkets.USMARKET;
                case TradingMarkets.RealVIRTUAL:
                case TradingMarkets.DemoVIRTUAL:
                    return MajorMarkets.VIRTUAL;
                case TradingMarkets.RealUTEX:
                case TradingMarkets.DemoUTEX:
                    return MajorMarkets.UTEX;
                case TradingMarkets.RealUTEXUSDT:
                case TradingMarkets.DemoUTEXUSDT:
                    return MajorMarkets.UTEXUSDT;
                case TradingMarkets.RealUSUSDT:
                case TradingMarkets.DemoUSUSDT:
                    return MajorMarkets.USUSDT;
                case TradingMarkets.RealUSMID:
                case TradingMarkets.DemoUSMID:
                    return MajorMarkets.USMID;
                default:
                    throw new ArgumentOutOfRangeException($"unexpected trading market {tradingMarket}");
            }
        }

        public static TradingMode ToTradingMode(this TradingMarkets tradingMarket)
        {
            switch (tradingMarket)
            {
                case TradingMarkets.Unknown:
                    // Unknown counts as Simulation, not RealMoney.
                    return TradingMode.Simulation;
                case TradingMarkets.RealUSMARKET:
                case TradingMarkets.RealVIRTUAL:
                case TradingMarkets.RealUTEX:
                case TradingMarkets.RealUTEXUSDT:
                case TradingMarkets.RealUSUSDT:
                case TradingMarkets.RealUSMID:
                    return TradingMode.RealMoney;
                case TradingMarkets.DemoUSMARKET:
                case TradingMarkets.DemoVIRTUAL:
                case TradingMarkets.DemoUTEX:
                case TradingMarkets.DemoUTEXUSDT:
                case TradingMarkets.DemoUSUSDT:
                case TradingMarkets.DemoUSMID:
                    return TradingMode.Simulation;
                default:
                    throw new ArgumentOutOfRangeException($"unexpected trading market {tradingMarket}");
            }
        }
    }
}
