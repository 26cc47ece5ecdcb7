/*
 * Abstract base layers that fix an indicator provider's output to one double per parent point.
 * Each one passes the shared SingleIndicatorBuilder instance to the IndicatorDataProvider base, so
 * derived classes only choose what they read from. The OHLC and OHLCV variants pin the X axis to
 * DateTime and the parent point to a bar type, and leave the extractor to the caller. The
 * single-to-single variant also pins the extractor, so an existing single-value series can feed
 * another indicator. Every provider in this document derives from that last variant and adds only
 * the library call and its lookback.
 */
using System;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Single.FromSingle;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.Builders;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.Extractors;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.InPoints;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.OutPoints;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Data.Single.FromSingle;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
using Jalvivex.ClientApi.Data.NewHistory.Ohlc;
using Jalvivex.Common.Data;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.History.Ohlcv;
using TicTacTec.TA.Library;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Single
{
    public abstract class AnyToSingleIndicatorDataProvider<TX, TParentDataPoint, TInPoints> : IndicatorDataProvider<TX, SingleIndicatorDataPoint<TX>, TParentDataPoint, TInPoints, SingleIndicatorOutPoints>
        where TX : IComparable
        where TParentDataPoint : struct, IDataPoint<TX>
        where TInPoints : AbstractIndicatorInPoints
    {
        /// <summary>
        /// The builder is always SingleIndicatorBuilder for the same X and parent point types, so
        /// each result carries the parent's X and one computed value.
        /// </summary>
        protected AnyToSingleIndicatorDataProvider(IIndicatorParentDataPointExtractor<TX, TParentDataPoint, TInPoints> parentDataPointExtractor, IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager) 
            : base(parentDataPointExtractor, SingleIndicatorBuilder<TX, TParentDataPoint>.Instance, settings, historyDataManager)
        {
        }
    }

    /// <summary>
    /// The input is bar-based and keyed by time; the supplied extractor turns OhlcDataPoint bars
    /// into the TInPoints arrays the calculation reads.
    /// </summary>
    public abstract class OhlcToSingleIndicatorDataProvider<TInPoints> : AnyToSingleIndicatorDataProvider<DateTime, OhlcDataPoint, TInPoints>
        where TInPoints : AbstractIndicatorInPoints
    {
        protected OhlcToSingleIndicatorDataProvider(IIndicatorParentDataPointExtractor<DateTime, OhlcDataPoint, TInPoints> parentDataPointExtractor, IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager) 
            : base(parentDataPointExtractor, settings, historyDataManager)
        {
        }
    }

    public abstract class OhlcvToSingleIndicatorDataProvider<TInPoints> : AnyToSingleIndicatorDataProvider<DateTime, OhlcvDataPoint, TInPoints> 
        where TInPoints : AbstractIndicatorInPoints
    {
        protected OhlcvToSingleIndicatorDataProvider(IIndicatorParentDataPointExtractor<DateTime, OhlcvDataPoint, TInPoints> parentDataPointExtractor, IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager) 
            : base(parentDataPointExtractor, settings, historyDataManager)
        {
        }
    }

    public abstract class SingleToSingleIndicatorDataProvider<TX> : AnyToSingleIndicatorDataProvider<TX, SingleIndicatorDataPoint<TX>, SingleIndicatorInPoints> 
        where TX : IComparable
    {
        /// <summary>
        /// Input is read through SingleIndicatorExtractor with SingleIndicatorInPoints, matching
        /// the Indicator overrides that read srcDataPoints.Indicator as their only input array.
        /// </summary>
        protected SingleToSingleIndicatorDataProvider(IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager) 
            : base(SingleIndicatorExtractor<TX>.Instance, settings, historyDataManager)
        {
        }
    }
}
