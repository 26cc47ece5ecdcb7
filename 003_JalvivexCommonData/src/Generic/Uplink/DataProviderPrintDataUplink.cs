/*
 * Forwards a data provider's live point stream to the print uplink event. When the single
 * ReceivedPointUpdate handler attaches, the base calls GotPointUpdateSubscriber. That method
 * subscribes to the provider and keeps the returned handle. Detaching disposes the handle. Every
 * provider update is passed on tagged as affecting both price and volume.
 */
using System;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Utils.LazyCreation;

namespace Jalvivex.Common.Data.Generic.Uplink
{
    public class DataProviderPrintDataUplink<TX, TDataPoint, TDataProvider, TSettings> : SignalForwardingPrintDataUplink<TX, TDataPoint>
        where TX : IComparable
        where TDataPoint : IDataPoint<TX>
        where TDataProvider : IDataProvider<TX, TDataPoint>
        where TSettings : IDataProviderSettings
    {
        private readonly TDataProvider dataProvider;
        /// <summary>
        /// Non-null exactly while subscribed to the provider; read and written only under
        /// pointUpdateSubscriptionSync.
        /// </summary>
        private IDisposable pointUpdateHandlerRecord;

        /// <summary>
        /// Resolves the provider from the history manager at construction time, not on first use.
        /// </summary>
        public DataProviderPrintDataUplink(
            TSettings dataProviderSettings,
            IHistoryDataManager historyDataManager)
            : this(
                historyDataManager.GetProvider<TDataProvider>(
                    dataProviderSettings)) { }

        private readonly object pointUpdateSubscriptionSync = new object();

        public DataProviderPrintDataUplink(TDataProvider dataProvider)
        {
            this.dataProvider = dataProvider;
        }

        protected override void GotPointUpdateSubscriber()
        {
            lock (pointUpdateSubscriptionSync)
            {
                // Keeps the provider subscription one-to-one with the base's single handler; a
                // second subscribe throws instead of leaking a handle.
                if (pointUpdateHandlerRecord != null)
                    throw new InvalidOperationException("Already subscribed for point updates");
                pointUpdateHandlerRecord =
                    dataProvider.SubscribeForUpdates(PointHandler);
            }
        }

        protected override void LostPointUpdateSubscriber()
        {
            lock (pointUpdateSubscriptionSync)
            {
                // An unsubscribe with no live handle throws instead of silently doing nothing.
                if (pointUpdateHandlerRecord == null)
                    throw new InvalidOperationException("We weren't subscribed for point updates, yet");
                pointUpdateHandlerRecord.Dispose();
                // Cleared so that a later subscriber can subscribe again.
                pointUpdateHandlerRecord = null;
            }
        }

        private void PointHandler(IPointUpdateData<TX, TDataPoint> pointUpdate)
        {
            // Every update is tagged Both, whatever the update contains.
            OnReceivedPointUpdate(pointUpdate, PrintDataPart.Both);
        }
    }
}
