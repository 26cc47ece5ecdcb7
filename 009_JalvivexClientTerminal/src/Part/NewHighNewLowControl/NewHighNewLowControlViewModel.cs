/*
 * Feeds two grids with live filter hits: one subscription for new highs and one for new lows, both
 * sent with the same price, volume and volatility ranges read from settings. Incoming updates are
 * matched by request id to the high or low list and inserted at the top through the UI resolver.
 * SetUp must supply the filter service before settings are applied, because ApplySettings
 * subscribes at once. Later range changes go through a throttling wrapper before the old
 * subscriptions are cancelled and new ones are sent. Dispose cancels both subscriptions and
 * detaches from the service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Jalvivex.ClientApi.Filter;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.Common;
using Jalvivex.Common.Transport.Tcp.Messages.Filters;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.NewHighNewLowControl
{
    // INewHighNewLowControlViewModel is built from its own file, the fuller copy.
    [Interceptor(typeof (AutoNotifyPropertyChangedInterceptor))]
    public class NewHighNewLowControlViewModel : SettingsAwareNotifyPropertyChangedViewModelBase<INewHighNewLowControlSettingsFrontend>, INewHighNewLowControlViewModel, IFilterUpdatesListener
    {
        /// <summary>
        /// Set by SetUp, not the constructor; Subscribe, Unsubscribe and Dispose all use it.
        /// </summary>
        private IFilterService filterService;
        /// <summary>
        /// Disposed in Dispose to release the context resolution set up in the constructor.
        /// </summary>
        private readonly IDisposable contextResolverHandle;
        /// <summary>
        /// Proxy through which InsertAtTop is called, so list changes go through the UI context
        /// resolution rather than running directly on the caller of HandleFilterUpdate.
        /// </summary>
        private readonly INewHighNewLowControlViewModelUI uiResolver;
        private readonly INewHighNewLowControlViewModelBg backgroundResolver;
        /// <summary>
        /// InsertAtTop caps each list at 301 rows, and the view binds to the lists directly.
        /// </summary>
        private readonly ObservableCollection<NewHighNewLowRow> highRows = new ObservableCollection<NewHighNewLowRow>();
        private readonly ObservableCollection<NewHighNewLowRow> lowRows = new ObservableCollection<NewHighNewLowRow>();
        private NewHighNewLowRow selectedRow;
        /// <summary>
        /// Guid.Empty means no request has been sent yet. Unsubscribe skips an empty id, and
        /// HandleFilterUpdate compares incoming ids against these two.
        /// </summary>
        private Guid currentHighRequestId = Guid.Empty;
        private Guid currentLowRequestId = Guid.Empty;
        /// <summary>
        /// Created in ApplySettings and replaced each time settings are applied. Dispose and
        /// UnsubscribeFromSettings dispose it, so they expect ApplySettings to have run.
        /// </summary>
        private ThrottlingWrapper wrapper;

        protected NewHighNewLowControlViewModel(IContextCheckingInterceptor uiContextChecker,
                                                IContextCheckingInterceptor backgroundContextChecker,
                                                IDispatcherProvider uiDispatcher)
        {
            // Fills uiResolver and backgroundResolver through out parameters and returns the
            // handle that undoes the setup.
            contextResolverHandle = ContextResolutionUtil.SetupContextResolution(uiDispatcher, this,
                                                                                 uiContextChecker, backgroundContextChecker,
                                                                                 out uiResolver, out backgroundResolver);
        }

        /// <summary>
        /// Every assignment raises TickerChanged, even when the row is unchanged or null.
        /// </summary>
        public virtual NewHighNewLowRow SelectedRow
        {
            get { return selectedRow; }
            set
            {
                selectedRow = value;
                OnTickerChanged();
            }
        }

        public ObservableCollection<NewHighNewLowRow> HighRows
        {
            get { return highRows; }
        }

        public ObservableCollection<NewHighNewLowRow> LowRows
        {
            get { return lowRows; }
        }

        public virtual IDataGridSettingsFrontend GridSettings { get; private set; }

        public void SetUp(IFilterService filterService)
        {
            this.filterService = filterService;
            // Registers this instance so HandleFilterUpdate receives updates; Dispose removes it
            // again.
            this.filterService.AddListener(this);
        }

        public void SetTicker(string symbol)
        {
        }

        public string GetCurrentSymbol()
        {
            // Returns an empty string, not null, when nothing is selected.
            return SelectedRow == null ? string.Empty : SelectedRow.Symbol;
        }

        public event EventHandler TickerChanged;

        /// <summary>
        /// The constructor is protected, so instances come from this factory, which builds a
        /// context-checking proxy using the dispatcher.
        /// </summary>
        public static NewHighNewLowControlViewModel Create(IDispatcherProvider dispatcher)
        {
            return ContextCheckingProxyCreator.Instance.Create<NewHighNewLowControlViewModel, INewHighNewLowControlViewModelUI, INewHighNewLowControlViewModelBg>(dispatcher);
        }

        public override void Dispose()
        {
            // Unsubscribe runs while the filter service is still held, so cancellation requests go
            // out for both current ids before the listener is removed.
            Unsubscribe();
            wrapper.Dispose();
            contextResolverHandle.Dispose();
            filterService.RemoveListener(this);
            base.Dispose();
        }

        private void Unsubscribe()
        {
            // Each direction is cancelled separately. An id still at Guid.Empty means that request
            // was never sent, so nothing goes out for it.
            if (currentHighRequestId != Guid.Empty)
            {
                var unsubscriber = new FilterUnsubscriptionRequest
                                       {
                                           RequestId = currentHighRequestId
                                       };
                filterService.SendFilterUnsubscriptionRequest(unsubscriber);
            }
            if (currentLowRequestId != Guid.Empty)
            {
                var unsubscriber = new FilterUnsubscriptionRequest
                                       {
                                           RequestId = currentLowRequestId
                                       };
                filterService.SendFilterUnsubscriptionRequest(unsubscriber);
            }
        }

        public void HandleFilterUpdate(FilterResponse update)
        {
            ObservableCollection<NewHighNewLowRow> rows;
            // Updates whose request id is no longer current, such as late responses to a
            // subscription that Subscribe has replaced, match neither branch and are dropped.
            if (update.RequestId == currentHighRequestId)
            {
                rows = highRows;
            }
            else if (update.RequestId == currentLowRequestId)
            {
                rows = lowRows;
            }
            else
            {
                return;
            }
            // Goes through the UI resolver, which reaches the explicit InsertAtTop implementation
            // below.
            uiResolver.InsertAtTop(rows, update);
        }

        void INewHighNewLowControlViewModelUI.InsertAtTop(ObservableCollection<NewHighNewLowRow> collection, FilterResponse response)
        {
            // Trims one row only when the count exceeds 300 before the insert, so a full list
            // holds 301 rows: 301 drops to 300, then the insert brings it back to 301.
            if (collection.Count > 300)
            {
                collection.RemoveAt(collection.Count - 1);
            }
            // The newest hit goes to index 0. The four values are read by the same keys that
            // Subscribe requests as ResponseFields.
            collection.Insert(0, new NewHighNewLowRow
                                     {
                                         Symbol = response.Symbol,
                                         AverageVolume = response.Values[FilterParameter.AverageVolume],
                                         Price = response.Values[FilterParameter.Price],
                                         TodayVolatility = response.Values[FilterParameter.TodayVolatility],
                                         TodayVolume = response.Values[FilterParameter.TodayVolume]
                                     });
        }

        protected override void UnsubscribeFromSettings(INewHighNewLowControlSettingsFrontend oldSettings)
        {
            // Detaches the handler before disposing, so the old wrapper can no longer trigger a
            // resubscribe; ApplySettings creates the replacement.
            wrapper.EventRaised -= OnSettingsPropertyChangedThrottled;
            wrapper.Dispose();
        }

        protected override void ApplySettings(INewHighNewLowControlSettingsFrontend oldSettings,
                                              INewHighNewLowControlSettingsFrontend newSettings)
        {
            // A new wrapper for each settings object, with a 100 ms span; its EventRaised handler
            // performs the resubscribe.
            wrapper = new ThrottlingWrapper(TimeSpan.FromMilliseconds(100));
            wrapper.EventRaised += OnSettingsPropertyChangedThrottled;
            GridSettings = newSettings.GridSettings;
            RaisePropertyChanged(() => GridSettings);
            // Resubscribes immediately with the new settings, without going through the wrapper.
            Unsubscribe();
            Subscribe();
        }

        protected override void OnSettingsPropertyChanged(INewHighNewLowControlSettingsFrontend settings, string propertyName)
        {
            // Only the eight range properties cause a resubscribe; Font or grid changes do not.
            // The strings must match the settings property names exactly.
            if (propertyName == "AverageVolumeFrom" ||
                propertyName == "AverageVolumeTo" ||
                propertyName == "PriceFrom" ||
                propertyName == "PriceTo" ||
                propertyName == "TodayVolatilityFrom" ||
                propertyName == "TodayVolatilityTo" ||
                propertyName == "TodayVolumeFrom" ||
                propertyName == "TodayVolumeTo")
            {
                // Hands the change to the wrapper, whose EventRaised handler does the actual
                // resubscribe.
                wrapper.RaiseEvent();
            }
        }

        private void OnSettingsPropertyChangedThrottled(object sender, EventArgs eventArgs)
        {
            // Cancels with the old ids before Subscribe replaces them. If the order were reversed,
            // the old subscriptions would never be cancelled.
            Unsubscribe();
            Subscribe();
        }

        private void Subscribe()
        {
            // One dictionary instance is shared by both requests, so the high and low lists always
            // use identical ranges. Values are read through Settings, so each one falls back to
            // the parent or the default as the settings getters do.
            var parameters = new Dictionary<FilterParameter, ParameterRange>
                                 {
                                     {
                                         FilterParameter.Price,
                                         new ParameterRange
                                             {
                                                 From = Settings.PriceFrom,
                                                 To = Settings.PriceTo
                                             }
                                         },
                                     {
                                         FilterParameter.TodayVolume,
                                         new ParameterRange
                                             {
                                                 From = Settings.TodayVolumeFrom,
                                                 To = Settings.TodayVolumeTo
                                             }
                                         },
                                     {
                                         FilterParameter.TodayVolatility,
                                         new ParameterRange
                                             {
                                                 From = Settings.TodayVolatilityFrom,
                                                 To = Settings.TodayVolatilityTo
                                             }
                                         },
                                     {
                                         FilterParameter.AverageVolume,
                                         new ParameterRange
                                             {
                                                 From = Settings.AverageVolumeFrom,
                                                 To = Settings.AverageVolumeTo
                                             }
                                         }
                                 };

            // Fresh ids are assigned before the requests are sent, so HandleFilterUpdate accepts
            // only responses to these new subscriptions.
            currentHighRequestId = Guid.NewGuid();
            currentLowRequestId = Guid.NewGuid();

            // The high and low requests differ only in event type and request id.
            var highSubscriptionRequest = new FilterSubscriptionRequest
                                              {
                                                  FilterEvents = new List<FilterEventType>
                                                                     {
                                                                         FilterEventType.NewHigh
                                                                     },
                                                  ResponseFields = new List<FilterParameter>
                                                                       {
                                                                           FilterParameter.AverageVolume,
                                                                           FilterParameter.Price,
                                                                           FilterParameter.TodayVolatility,
                                                                           FilterParameter.TodayVolume
                                                                       },
                                                  Parameters = parameters,
                                                  RequestId = currentHighRequestId
                                              };

            var lowSubscriptionRequest = new FilterSubscriptionRequest
                                             {
                                                 FilterEvents = new List<FilterEventType>
                                                                    {
                                                                        FilterEventType.NewLow
                                                                    },
                                                 ResponseFields = new List<FilterParameter>
                                                                      {
                                                                          FilterParameter.AverageVolume,
                                                                          FilterParameter.Price,
                                                                          FilterParameter.TodayVolatility,
                                                                          FilterParameter.TodayVolume
                                                                      },
                                                 Parameters = parameters,
                                                 RequestId = currentLowRequestId
                                             };

            filterService.SendFilterSubscriptionRequest(highSubscriptionRequest);
            filterService.SendFilterSubscriptionRequest(lowSubscriptionRequest);
        }

        private void OnTickerChanged()
        {
            // Copying the delegate to a local stops a handler removed between the null check and
            // the call from causing a null invocation.
            var handler = TickerChanged;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }
    }
}
