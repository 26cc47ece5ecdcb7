/*
 * Wraps one chart series' settings as a tree item and turns changes in three objects into its own
 * change notifications: the settings, the settings it draws input from, and a shared title view
 * model. The constructor finds the source settings and attaches handlers to all three. When the
 * source is an indicator, it also listens to the manager's AvailableSourcesChanged event, picked
 * by the source's input data type. OnDispose detaches every one of these handlers. Each change to
 * the source list rebuilds the combobox list and copies the title text into the settings Name.
 * GetSingleSeriesSettings splits a series into single-value title view models through price,
 * volume or indicator transformers.
 */
namespace Jalvivex.ClientTerminal.Part.ChartStructureControl.Items
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Media;

    using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
    using Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Ohlcv;
    using Jalvivex.ClientTerminal.Framework.AutoNotify;
    using Jalvivex.ClientTerminal.Part.ChartControlSciChart;
    using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator;
    using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
    using Jalvivex.Common.Utils;
    using Jalvivex.Common.Utils.LazyCreation;

    using Castle.Core;

    using IconHelpers;

    [Interceptor(typeof(AutoNotifyPropertyRealChangedInterceptor))]
    public abstract class SeriesSettingsViewModel : ItemViewModel
    {
        #region Fields

        /// <summary>
        /// Each name is computed once from a member-access lambda, and the handlers below compare
        /// it with PropertyChangedEventArgs.PropertyName.
        /// </summary>
        private static readonly string indicatorParametersPropertyName = Property.NameOf(
            () => default(IIndicatorSeriesSettings).IndicatorParameters);

        private static readonly string lineColorPropertyName = Property.NameOf(() => default(ISeriesSettings).LineColor);

        private static readonly string isVisiblePropertyName = Property.NameOf(() => default(ISeriesSettings).IsVisible);

        private static readonly string isSelectedPropertyName = Property.NameOf(() => default(ISeriesSettings).IsSelected);

        private static readonly string isMainPropertyName = Property.NameOf(() => default(ISeriesSettings).IsMain);

        private static readonly string tickerPropertyName = Property.NameOf(
            () => default(SeriesSettingsTitleViewModel).Ticker);

        private static readonly string textPropertyName = Property.NameOf(() => default(SeriesSettingsTitleViewModel).Text);

        /// <summary>
        /// The order is Open, High, Low, Close, and GetTransformedBarsSeriesSettings yields one
        /// title per entry in this order, so a bars series splits into four single-price entries.
        /// </summary>
        private static readonly Type[] ohlcTransformers = new[] {
                                                                    typeof(OpenPriceDataProvider),
                                                                    typeof(HighPriceDataProvider),
                                                                    typeof(LowPriceDataProvider),
                                                                    typeof(ClosePriceDataProvider)
                                                                };

        private readonly IChartSettingsManager manager;

        private readonly ISeriesSettings settings;

        /// <summary>
        /// This can be the same instance as settings; the constructor tells the two cases apart by
        /// reference.
        /// </summary>
        private readonly ISeriesSettings sourceSettings;

        private readonly SeriesSettingsType settingsType;

        private readonly SeriesSettingsType sourceSettingsType;

        private readonly IndicatorMetadata metadata;

        private readonly IndicatorMetadata sourceMetadata;

        private readonly SeriesSettingsTitleViewModel title;

        private readonly SeriesIconHelper iconHelper;

        /// <summary>
        /// Starts as a container holding an empty collection, so AvailableSources is not null
        /// before the first AvailableSourcesChanged event; UpdateAvailableSources replaces it on
        /// each event.
        /// </summary>
        private IComponentCreator<ObservableCollection<object>> lazyAvailableSources
            = new ComponentContainer<ObservableCollection<object>>(new ObservableCollection<object>());

        #endregion

        #region Constructors and Destructors

        protected SeriesSettingsViewModel(ISeriesSettings settings, IChartSettingsManager manager)
        {
            this.manager = manager;
            this.settings = settings;
            this.settingsType = settings.GetSettingsType();
            this.metadata = settings.GetIndicatorMetadataOrNull();
            this.sourceSettings = settings.GetSourceSettings();
            // When the settings are their own source, the type and metadata already read are
            // reused rather than looked up a second time.
            if (this.sourceSettings != settings)
            {
                this.sourceSettingsType = this.sourceSettings.GetSettingsType();
                this.sourceMetadata = this.sourceSettings.GetIndicatorMetadataOrNull();
            }
            else
            {
                this.sourceSettingsType = this.settingsType;
                this.sourceMetadata = this.metadata;
            }

            this.iconHelper = SeriesIconHelper.CreateHelper(settings);
            this.title = SeriesSettingsTitleViewModel.GetInstance(settings, manager);
            // Subscribe is paired with Unsubscribe in OnDispose, and the handlers attached below
            // are each detached there too.
            this.title.Subscribe();
            this.title.PropertyChanged += this.TitlePropertyChangedEventHandler;
            this.settings.PropertyChanged += this.SeriesSettingsPropertyChangedEventHandler;
            this.sourceSettings.PropertyChanged += this.SourceSeriesSettingsPropertyChangedEventHandler;

            // it is set according to IndicatorMetadata
            if (this.sourceSettingsType == SeriesSettingsType.Indicator)
            {
                // An indicator source is expected to carry metadata here. Its input type picks the
                // manager list that later fills AvailableSources: Single inputs take single
                // sources, while Ohlc and Ohlcv inputs take OHLC sources. Any other input type
                // throws.
                switch (this.sourceMetadata.InputDataType)
                {
                    case IndicatorDataType.Single:
                        manager.AvailableSourcesChanged += this.AvailableSingleSourcesChangedHandler;
                        break;
                    case IndicatorDataType.Ohlc:
                    case IndicatorDataType.Ohlcv:
                        manager.AvailableSourcesChanged += this.AvailableOhlcSourcesChangedHandler;
                        break;
                    default:
                        throw new InvalidOperationException(
                            $"Source input is not {IndicatorDataType.Ohlc} or {IndicatorDataType.Single}");
                }
            }
        }

        /// <summary>
        /// Both AvailableSourcesChanged handlers are removed whichever one was attached; removing a
        /// delegate that was never added has no effect on a standard event.
        /// </summary>
        protected override void OnDispose()
        {
            this.title.Unsubscribe();
            this.title.PropertyChanged -= this.TitlePropertyChangedEventHandler;
            this.settings.PropertyChanged -= this.SeriesSettingsPropertyChangedEventHandler;
            this.sourceSettings.PropertyChanged -= this.SourceSeriesSettingsPropertyChangedEventHandler;
            this.manager.AvailableSourcesChanged -= this.AvailableOhlcSourcesChangedHandler;
            this.manager.AvailableSourcesChanged -= this.AvailableSingleSourcesChangedHandler;
        }

        protected override void OnDeleteCommand()
        {
            // The manager receives this view model itself, not the settings, as the series to
            // delete.
            this.manager.DeleteSeries(this);
        }

        #endregion

        #region Public Properties

        public IChartSettingsManager Manager => this.manager;

        public ISeriesSettings Settings => this.settings;

        public SeriesSettingsType SettingsType => this.settingsType;

        public IndicatorMetadata Metadata => this.metadata;

        public ISeriesSettings SourceSettings => this.sourceSettings;

        public SeriesSettingsType SourceSettingsType => this.sourceSettingsType;

        public IndicatorMetadata SourceMetadata => this.sourceMetadata;

        public virtual string Ticker => this.title.Ticker;

        public override string Text => this.title.Text;

        public bool Visible
        {
            get
            {
                return this.settings.IsVisible;
            }

            set
            {
                this.settings.IsVisible = value;
            }
        }

        public bool Selected
        {
            get
            {
                return this.settings.IsSelected;
            }

            set
            {
                this.settings.IsSelected = value;
            }
        }

        public override Color IconColor => (Color)this.settings.LineColor;

        public override ItemIconType IconType => this.iconHelper.GetIconType();

        public virtual ObservableCollection<object> AvailableSources => this.lazyAvailableSources.Component;

        /// <summary>
        /// The main series cannot be deleted; a change to IsMain raises CanDelete and
        /// SignalCanDeleteChanged in the settings handler.
        /// </summary>
        public override bool CanDelete => !this.settings.IsMain;

        #endregion

        #region Methods
        
        /// <summary>
        /// The list is built inside a factory handed to LazyCreator rather than here. The
        /// availableSources delegate is called from inside that factory, so the manager's list is
        /// read when the factory runs, not when the event fires.
        /// </summary>
        private void UpdateAvailableSources(
            Func<ReadOnlyCollection<SeriesSettingsTitleViewModel>> availableSources)
        {
            this.lazyAvailableSources = new LazyCreator<ObservableCollection<object>>(
                () =>
                    {
                        // item available in combobox
                        var result = availableSources().Where(
                                                           s =>
                                                           s != this.title
                                                           && !this.SourceSettings.IsParent(s.Settings)).ToList();

                        // if source is indicator add its parent to the first place
                        if (this.sourceSettingsType == SeriesSettingsType.Indicator)
                        {
                            // For an indicator source, the title of that indicator's parent
                            // settings is made the first choice in the list if the filter did not
                            // already keep it.
                            var parent = SeriesSettingsTitleViewModel.GetInstance(
                                ((IIndicatorSeriesSettings)this.SourceSettings).ParentSettings,
                                this.manager);

                            if (!result.Contains(parent))
                            {
                                // Both branches leave the parent at index 0: an empty list becomes
                                // [parent], and [a, b] becomes [parent, a, b].
                                if (result.Count > 0)
                                {
                                    result.Insert(0, parent);
                                }
                                else
                                {
                                    result.Add(parent);
                                }
                            }
                        }

                        return new ObservableCollection<object>(result);
                    });

            // The settings Name is refreshed before AvailableSources is raised, so listeners
            // reacting to the new list see the current name.
            this.UpdateSettingsName();
            this.RaisePropertyChanged(() => this.AvailableSources);
        }

        /// <summary>
        /// Maps settings property names to this item's properties. The icon name comes from
        /// iconHelper because it depends on the kind of series, and names not listed here are
        /// ignored.
        /// </summary>
        private void SeriesSettingsPropertyChangedEventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == lineColorPropertyName)
            {
                this.RaisePropertyChanged(() => this.IconColor);
            }
            else if (e.PropertyName == this.iconHelper.IconPropertyName)
            {
                this.RaisePropertyChanged(() => this.IconType);
            }
            else if (e.PropertyName == isVisiblePropertyName)
            {
                this.RaisePropertyChanged(() => this.Visible);
            }
            else if (e.PropertyName == isSelectedPropertyName)
            {
                this.RaisePropertyChanged(() => this.Selected);
            }
            else if (e.PropertyName == isMainPropertyName)
            {
                this.RaisePropertyChanged(() => this.CanDelete);
                this.SignalCanDeleteChanged();
            }
        }

        /// <summary>
        /// Only IndicatorParameters of the source is watched. It raises Text but, unlike the title
        /// handler, does not write the settings Name.
        /// </summary>
        private void SourceSeriesSettingsPropertyChangedEventHandler(
            object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == indicatorParametersPropertyName)
            {
                this.RaisePropertyChanged(() => this.Text);
            }
        }

        /// <summary>
        /// The two checks are separate ifs rather than else-if, so each property name is tested on
        /// its own.
        /// </summary>
        private void TitlePropertyChangedEventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == tickerPropertyName)
            {
                this.RaisePropertyChanged(() => this.Ticker);
            }

            if (e.PropertyName == textPropertyName)
            {
                // Name is written before Text is raised, so anything reacting to Text already
                // finds the matching Name on the settings.
                this.UpdateSettingsName();
                this.RaisePropertyChanged(() => this.Text);
            }
        }

        private void UpdateSettingsName()
        {
            // Keeps the stored settings Name equal to the title text; it runs on each title Text
            // change and on each source-list rebuild.
            this.settings.Name = this.Text;
        }

        private void AvailableOhlcSourcesChangedHandler()
        {
            this.UpdateAvailableSources(() => this.manager.AvailableOhlcSources);
        }

        private void AvailableSingleSourcesChangedHandler()
        {
            this.UpdateAvailableSources(() => this.manager.AvailableSingleSources);
        }

        /// <summary>
        /// Bars give four price titles, Volumes give one volume title, and Indicator gives its
        /// transformer titles or its own title. Other gives its own title, and any other type
        /// throws. The Bars and Indicator results are deferred Select queries, so every enumeration
        /// calls GetInstance again with new IndicatorSeriesSettings.
        /// </summary>
        public IEnumerable<SeriesSettingsTitleViewModel> GetSingleSeriesSettings()
        {
            switch (this.SettingsType)
            {
                case SeriesSettingsType.Bars:
                    return this.GetTransformedBarsSeriesSettings();
                case SeriesSettingsType.Volumes:
                    return this.GetTransformedVolumeSeriesSettings();
                case SeriesSettingsType.Indicator:
                    return this.GetTransformedIndicatorSeriesSettings();
                case SeriesSettingsType.Other:
                    return new[] { this.title };
                default:
                    throw new InvalidOperationException(
                        "Unsupported value " + this.SettingsType);
            }
        }

        private IEnumerable<SeriesSettingsTitleViewModel> GetTransformedBarsSeriesSettings()
        {
            return ohlcTransformers.Select(
                t =>
                SeriesSettingsTitleViewModel.GetInstance(
                    new IndicatorSeriesSettings { IndicatorType = t, ParentSettings = this.settings },
                    this.manager));
        }

        private IEnumerable<SeriesSettingsTitleViewModel> GetTransformedVolumeSeriesSettings()
        {
            return new[]
                       {
                           SeriesSettingsTitleViewModel.GetInstance(
                               new IndicatorSeriesSettings
                                   {
                                       IndicatorType = typeof(VolumePriceDataProvider),
                                       ParentSettings = this.settings
                                   },
                               this.manager)
                       };
        }

        private IEnumerable<SeriesSettingsTitleViewModel> GetTransformedIndicatorSeriesSettings()
        {
            // The cast requires the settings to implement IIndicatorSeriesSettings; this method is
            // reached only when SettingsType is Indicator.
            var indicatorValue = (IIndicatorSeriesSettings)this.settings;

            // Metadata is looked up from the settings' IndicatorType here rather than taken from
            // the metadata field.
            var metadata = IndicatorMetadata.GetMetadata(indicatorValue.IndicatorType);
            if (!metadata.CanBeTransformed)
            {
                return new[] { this.title };
            }

            // Each transformer gets a new settings object whose parent is this indicator's
            // settings, so the new entries depend on this series.
            return metadata.GetTransformers(indicatorValue.IndicatorType).Select(
                t =>
                SeriesSettingsTitleViewModel.GetInstance(
                    new IndicatorSeriesSettings { IndicatorType = t.ProviderType, ParentSettings = indicatorValue },
                    this.manager));
        }

        #endregion
    }
}
