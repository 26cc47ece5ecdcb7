/*
 * Base for providers that turn a parent series of composite points into a series of single values.
 * A subclass supplies only a converter that picks one value from a parent point. The forwarding
 * base works with the parent provider and uses ConvertPoint and ConvertX to map points and x
 * values. X values pass through unchanged, so the child series shares the parent's timestamps.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform 
{
    using System;
    using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
    using Jalvivex.Common.Data.Generic;
    using Jalvivex.Common.Data.Generic.Points;
    using Jalvivex.Common.Data.Generic.Provider;
    using Jalvivex.Common.Data.Generic.Provider.Fwd;
    using Jalvivex.Common.Data.Generic.Provider.Request;
    using Jalvivex.Common.Utils.LazyCreation;

    public abstract class SplittingDataProvider<TX, TParentDataPoint>
        : ForwardingDataProvider<
            TX,
            SingleIndicatorDataPoint<TX>,
            TX,
            TParentDataPoint,
            IDataProvider<TX, TParentDataPoint>,
            ParentDataProviderSettings>
        where TX : IComparable
        where TParentDataPoint : struct, IDataPoint<TX>
    {
        /// <summary>
        /// Picks the one value taken from each parent point; a null return means that point yields
        /// no output point.
        /// </summary>
        private readonly Func<TParentDataPoint, double?> converter;

        /// <summary>
        /// The parent is resolved through the history manager from the settings' type and
        /// settings, on first use.
        /// </summary>
        protected SplittingDataProvider(Func<TParentDataPoint, double?> converter, ParentDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(settings, new LazyCreator<IDataProvider<TX, TParentDataPoint>>(() => (IDataProvider<TX, TParentDataPoint>)historyDataManager.GetProvider(settings)))
        {
            this.converter = converter;
        }

        /// <summary>
        /// Example: a parent point at 10:00 whose converter gives 1.25 becomes
        /// SingleIndicatorDataPoint(10:00, 1.25). A converter returning null makes this method
        /// return null, so that parent point produces nothing.
        /// </summary>
        protected override SingleIndicatorDataPoint<TX>? ConvertPoint(TParentDataPoint parentPoint)
        {
            var result = this.converter(parentPoint);
            return result.HasValue
                       ? (SingleIndicatorDataPoint<TX>?)new SingleIndicatorDataPoint<TX>(parentPoint.X, result.Value)
                       : null;
        }

        /// <summary>
        /// This is an identity mapping: parent and child use the same x type and values, so an x
        /// range on this provider corresponds directly to the same range on the parent.
        /// </summary>
        protected override TX ConvertX(TX x)
        {
            return x;
        }
    }
}
