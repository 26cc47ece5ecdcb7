/*
 * Base factory for trader states. It prepares collaborators shared by every state it creates. At
 * construction it builds one PositionResults per active market, all with the same level 1 provider
 * and mark-price setting. It also builds one share-volume and one money-volume commission
 * calculator. Derived classes implement CreateInstance and obtain these through
 * GetUnrealizedCalculatorForMarket and FindCalculator, so created states for the same market share
 * a single instance.
 */
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Risks.Fees;
using System;
using System.Collections.Generic;

namespace Jalvivex.Risks.TraderState
{
    public abstract class SegmentTraderStateFactoryBase<T> : IGenericTraderStateFactory<T> where T : IReadonlyTraderState
    {
        private readonly Dictionary<MajorMarkets, IPositionResults> _positionResultsDictionary =
            new Dictionary<MajorMarkets, IPositionResults>();

        private readonly MoneyVolumeCalculator _moneyVolumeCalculator;
        private readonly ShareVolumeCalculator _shareVolumeCalculator;

        protected readonly ILevel1Provider Level1Provider;

        /// <param name="level1Provider">The level one provider</param>
        /// <param name="useMarkPrice">If using mark price on position provider</param>
        protected SegmentTraderStateFactoryBase(ILevel1Provider level1Provider, bool useMarkPrice = false)
        {
            Level1Provider = level1Provider;
            _moneyVolumeCalculator = new MoneyVolumeCalculator();
            _shareVolumeCalculator = new ShareVolumeCalculator();

            // Only markets listed as active at construction get an entry.
            foreach (var market in MarketsUtils.ActiveMarkets)
            {
                _positionResultsDictionary[market] = new PositionResults(Level1Provider, market, useMarkPrice);
            }
        }

        public abstract T CreateInstance(SegmentMarketAndLogin segmentMarketAndLogin, ITradingParameters tradingParameters);

        protected IPositionResults GetUnrealizedCalculatorForMarket(MajorMarkets market)
        {
            // A market without an entry makes the dictionary indexer throw KeyNotFoundException.
            return _positionResultsDictionary[market];
        }

        protected IBrokerCommissionCalculator FindCalculator(MajorMarkets market)
        {
            // USMARKET gets the share-volume calculator, and the five listed markets get the
            // money-volume one. Unknown throws ArgumentException, and any other value throws
            // ArgumentOutOfRangeException.
            switch (market)
            {
                case MajorMarkets.Unknown:
                    throw new ArgumentException($"Cannot create calculator for {market}");
                case MajorMarkets.USMARKET:
                    return _shareVolumeCalculator;
                case MajorMarkets.VIRTUAL:
                case MajorMarkets.UTEX:
                case MajorMarkets.UTEXUSDT:
                case MajorMarkets.USUSDT:
                case MajorMarkets.USMID:
                    return _moneyVolumeCalculator;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
