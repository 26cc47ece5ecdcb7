/*
 * Splits chart settings into a backend that stores raw values and a frontend that resolves them
 * through a parent chain. ChartSettingsBackend keeps, for each setting, a value plus a matching
 * HasValue flag and raises no notifications. ChartSettings wraps one backend: each getter returns
 * the backend value when its flag is set, otherwise the resolved value of the attached parent
 * frontend, otherwise a literal default written in the getter. Each setter writes the backend
 * value and sets the flag, so a local value overrides the parent from then on. Panels are exposed
 * through a wrapper that manages PanelsHasValue and links to the parent's panel list.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View;
using Jalvivex.ClientTerminal.Part.ChartTooltipControl;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
    /// <summary>
    /// The attribute pairs this backend with ChartSettings as its frontend type; the setters here
    /// neither notify nor touch the HasValue flags, which callers must set separately.
    /// </summary>
    [FrontendSettingsType(typeof(ChartSettings))]
    public class ChartSettingsBackend : AbstractSettingsBackend, IChartSettingsBackend
    {
        /// <summary>
        /// Starts as an empty list, so a new backend hands the frontend constructor a non-null list
        /// and a Panels wrapper gets built; it is null only if a caller assigns null first.
        /// </summary>
        protected List<PanelSettings> panels = new List<PanelSettings>();
        /// <summary>
        /// These initializers are what the backend holds before anything is stored, but the
        /// frontend never reads a field whose HasValue flag is false, so changing a default here
        /// does not change what an unset ChartSettings property returns; those fallbacks are the
        /// literals in the frontend getters.
        /// </summary>
        protected ChartAutoScrollType scrollMode = ChartAutoScrollType.Slide;
        protected SavableChartZoomInterval zoom = new SavableChartZoomInterval { IntervalType = ChartZoomIntervalType.None };
        protected double maxEmptySpacePercent = 50;
        /// <summary>
        /// Left at the enum's default here, while the frontend getter falls back to
        /// ChartMouseInteractionMode.Zoom when neither this backend nor a parent has a value.
        /// </summary>
        protected ChartMouseInteractionMode mouseInteractionMode;
        protected Type annotationType;

        protected double chartOverviewTogglerHeight = 30;
        protected bool showTickerDisplay = true;
        protected bool showHorizontalGrid = true;
        protected bool showVerticalGrid;
        protected bool showToolbox = true;
        protected bool showOverview = true;
        /// <summary>
        /// Same pattern: the field keeps the enum's default, but an unset frontend resolves to
        /// TopLeft.
        /// </summary>
        protected ChartTooltipPosition chartTooltipPosition;

        protected string ticker;
        /// <summary>
        /// Guid.Empty until assigned; the frontend also falls back to default(Guid) when no parent
        /// supplies one.
        /// </summary>
        protected Guid segmentId;

        protected ChartIntervals defaultInterval;
        protected BarsDisplayStyle defaultBarsStyle = BarsDisplayStyle.Candle;
        protected bool hidePrePostMarket;
        /// <summary>
        /// The frontend falls back to RenderQuality.Fast rather than to this field's enum default.
        /// </summary>
        protected RenderQuality renderHQ;
        protected bool showLotPrice;
        protected bool showSizeInLots;
        protected bool showFractionalLots = true;
        protected bool showExecutionMarkers = true;

        protected bool isOrderAnnotationVisible = true;
        protected bool isYButtonsVisible;
        protected bool isPositionAnnotationVisible = true;
        protected bool isAlertsAnnotationVisible;
        protected bool isYesterdayCloseAnnotationVisible;

        public List<PanelSettings> Panels
        {
            get { return panels; }
            set { panels = value; }
        }

        /// <summary>
        /// Each HasValue flag says whether its value was set at this level; while it is false the
        /// frontend looks past the stored value. For panels this flag is read and written by the
        /// wrapper through closures built in the ChartSettings constructor.
        /// </summary>
        public bool PanelsHasValue { get; set; }

        public ChartAutoScrollType ScrollMode
        {
            get { return scrollMode; }
            set { scrollMode = value; }
        }

        public bool ScrollModeHasValue { get; set; }

        public SavableChartZoomInterval Zoom
        {
            get { return zoom; }
            set { zoom = value; }
        }

        public bool ZoomHasValue { get; set; }

        public double MaxEmptySpacePercent
        {
            get { return maxEmptySpacePercent; }
            set { maxEmptySpacePercent = value; }
        }

        public bool MaxEmptySpacePercentHasValue { get; set; }

        public ChartMouseInteractionMode MouseInteractionMode
        {
            get { return mouseInteractionMode; }
            set { mouseInteractionMode = value; }
        }

        public bool MouseInteractionModeHasValue { get; set; }

        public Type AnnotationType
        {
            get { return annotationType; }
            set { annotationType = value; }
        }

        public bool AnnotationTypeHasValue { get; set; }

        public double ChartOverviewTogglerHeight
        {
            get { return chartOverviewTogglerHeight; }
            set { chartOverviewTogglerHeight = value; }
        }

        public bool ChartOverviewTogglerHeightHasValue { get; set; }

        public bool ShowTickerDisplay
        {
            get { return showTickerDisplay; }
            set { showTickerDisplay = value; }
        }

        public bool ShowTickerDisplayHasValue { get; set; }

        public bool ShowHorizontalGrid
        {
            get { return showHorizontalGrid; }
            set { showHorizontalGrid = value; }
        }

        public bool ShowHorizontalGridHasValue { get; set; }

        public bool ShowVerticalGrid
        {
            get { return showVerticalGrid; }
            set { showVerticalGrid = value; }
        }

        public bool ShowVerticalGridHasValue { get; set; }

        public bool ShowToolbox
        {
            get { return showToolbox; }
            set { showToolbox = value; }
        }

        public bool ShowToolboxHasValue { get; set; }

        public bool ShowOverview
        {
            get { return showOverview; }
            set { showOverview = value; }
        }

        public bool ShowOverviewHasValue { get; set; }

        public ChartTooltipPosition ChartTooltipPosition
        {
            get { return chartTooltipPosition; }
            set { chartTooltipPosition = value; }
        }

        public bool ChartTooltipPositionHasValue { get; set; }

        public string Ticker
        {
            get { return ticker; }
            set { ticker = value; }
        }

        public bool TickerHasValue { get; set; }

        public Guid SegmentId
        {
            get { return segmentId; }
            set { segmentId = value; }
        }

        public bool SegmentIdHasValue { get; set; }

        public ChartIntervals DefaultInterval
        {
            get { return defaultInterval; }
            set { defaultInterval = value; }
        }

        public bool DefaultIntervalHasValue { get; set; }

        public BarsDisplayStyle DefaultBarsStyle
        {
            get { return defaultBarsStyle; }
            set { defaultBarsStyle = value; }
        }

        public bool DefaultBarsStyleHasValue { get; set; }

        public bool HidePrePostMarket
        {
            get { return hidePrePostMarket; }
            set { hidePrePostMarket = value; }
        }

        public bool HidePrePostMarketHasValue { get; set; }

        public RenderQuality RenderHQ
        {
            get { return renderHQ; }
            set { renderHQ = value; }
        }

        public bool RenderHQHasValue { get; set; }

        public bool ShowLotPrice
        {
            get { return showLotPrice; }
            set { showLotPrice = value; }
        }

        public bool ShowLotPriceHasValue { get; set; }

        public bool ShowSizeInLots
        {
            get { return showSizeInLots; }
            set { showSizeInLots = value; }
        }

        public bool ShowSizeInLotsHasValue { get; set; }

        public bool ShowFractionalLots
        {
            get { return showFractionalLots; }
            set { showFractionalLots = value; }
        }

        public bool ShowFractionalLotsHasValue { get; set; }

        public bool ShowExecutionMarkers
        {
            get { return showExecutionMarkers; }
            set { showExecutionMarkers = value; }
        }

        public bool ShowExecutionMarkersHasValue { get; set; }

        public bool IsOrderAnnotationVisible
        {
            get { return isOrderAnnotationVisible; }
            set { isOrderAnnotationVisible = value; }
        }

        public bool IsOrderAnnotationVisibleHasValue { get; set; }

        public bool IsYButtonsVisible
        {
            get { return isYButtonsVisible; }
            set { isYButtonsVisible = value; }
        }

        public bool IsYButtonsVisibleHasValue { get; set; }

        public bool IsPositionAnnotationVisible
        {
            get { return isPositionAnnotationVisible; }
            set { isPositionAnnotationVisible = value; }
        }

        public bool IsPositionAnnotationVisibleHasValue { get; set; }

        public bool IsAlertsAnnotationVisible
        {
            get { return isAlertsAnnotationVisible; }
            set { isAlertsAnnotationVisible = value; }
        }

        public bool IsAlertsAnnotationVisibleHasValue { get; set; }

        public bool IsYesterdayCloseAnnotationVisible
        {
            get { return isYesterdayCloseAnnotationVisible; }
            set { isYesterdayCloseAnnotationVisible = value; }
        }

        public bool IsYesterdayCloseAnnotationVisibleHasValue { get; set; }
    }

    /// <summary>
    /// Abstract, with every setting virtual, so instances are derived types or proxies; the Castle
    /// Interceptor attribute registers InpcRollbackInterceptor for components of this type.
    /// </summary>
    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class ChartSettings : AbstractSettings, IChartSettingsFrontend
    {
        /// <summary>
        /// The frontend never copies values out of the backend; every get and set goes straight to
        /// this instance, so frontends built over the same backend see the same stored values.
        /// </summary>
        private readonly ChartSettingsBackend backend;
        /// <summary>
        /// Typed copy of base.Parent, cached by the Parent setter; while it is null, getters skip
        /// the parent step and fall back to their literal defaults.
        /// </summary>
        private IChartSettingsFrontend parent;

        /// <summary>
        /// Stays null when the backend's Panels list is null, in which case Panels returns null and
        /// the Parent setter skips linking.
        /// </summary>
        private SettingsBindingListCollectionWrapper<PanelSettings> panels;

        public ChartSettings(ChartSettingsBackend backend) : base(backend)
        {
            this.backend = backend;

            // The wrapper receives the backend list, two closures over PanelsHasValue so it can
            // both test and set the flag, and this frontend itself.
            if (backend.Panels != null)
                panels = new SettingsBindingListCollectionWrapper<PanelSettings>(
                    backend.Panels,
                    () => backend.PanelsHasValue,
                    b => backend.PanelsHasValue = b,
                    this);
        }

        public override ISettings Parent
        {
            get { return base.Parent; }
            set
            {
                // The is-check also fails for null, so assigning null throws
                // InvalidOperationException just as a parent that is not a chart frontend does;
                // Parent cannot be cleared this way.
                if (!(value is IChartSettingsFrontend)) throw new InvalidOperationException("Parent for " + GetType().Name
                    + " must implement IChartSettingsFrontend interface.");

                // The base property is set before the cached copy, so if the base setter throws,
                // parent keeps its previous value.
                base.Parent = value;
                parent = value as IChartSettingsFrontend;
                // Points this level's panel wrapper at the parent's Panels, so the wrapper's
                // parent follows the current chart parent; a parent whose Panels is null gives the
                // wrapper a null parent.
                if (panels != null)
                    panels.Parent = parent.Panels;
            }
        }

        /// <summary>
        /// Returns the wrapper rather than the raw backend list, so changes pass through the object
        /// holding the closures that read and set PanelsHasValue.
        /// </summary>
        public virtual ISettingsBindingList<PanelSettings> Panels => panels;

        public virtual ChartAutoScrollType ScrollMode
        {
            // Resolution order: the local value if ScrollModeHasValue, else the parent's
            // ScrollMode, which applies the same rule one level up, else Slide. Example: child
            // unset and parent holding mode M gives M; once the child is set, its own value wins
            // whatever the parent holds.
            get { return backend.ScrollModeHasValue ? backend.ScrollMode : parent != null ? parent.ScrollMode : ChartAutoScrollType.Slide; }
            set
            {
                // The value is written before the flag; no ChartSettings member sets the flag back
                // to false, so after this call later parent changes no longer reach this property.
                backend.ScrollMode = value;
                backend.ScrollModeHasValue = true;
            }
        }

        public virtual SavableChartZoomInterval Zoom
        {
            // With no local value and no parent, a new SavableChartZoomInterval is built on each
            // read, so changes made to the returned object are not kept; assign through the setter
            // instead.
            get { return backend.ZoomHasValue ? backend.Zoom : parent != null ? parent.Zoom : new SavableChartZoomInterval { IntervalType = ChartZoomIntervalType.None }; }
            set
            {
                backend.Zoom = value;
                backend.ZoomHasValue = true;
            }
        }

        public virtual double MaxEmptySpacePercent
        {
            // With neither a local value nor a parent this returns 50; no range check is applied
            // on get or set.
            get { return backend.MaxEmptySpacePercentHasValue ? backend.MaxEmptySpacePercent : parent != null ? parent.MaxEmptySpacePercent : 50; }
            set
            {
                backend.MaxEmptySpacePercent = value;
                backend.MaxEmptySpacePercentHasValue = true;
            }
        }

        public virtual ChartMouseInteractionMode MouseInteractionMode
        {
            get { return backend.MouseInteractionModeHasValue ? backend.MouseInteractionMode : parent != null ? parent.MouseInteractionMode : ChartMouseInteractionMode.Zoom; }
            set
            {
                backend.MouseInteractionMode = value;
                backend.MouseInteractionModeHasValue = true;
            }
        }

        public virtual Type AnnotationType
        {
            // Null comes back when nothing is set at any level, and also when null was assigned
            // locally, since the flag then still reads true.
            get { return backend.AnnotationTypeHasValue ? backend.AnnotationType : parent != null ? parent.AnnotationType : null; }
            set
            {
                backend.AnnotationType = value;
                backend.AnnotationTypeHasValue = true;
            }
        }

        public virtual double ChartOverviewTogglerHeight
        {
            get { return backend.ChartOverviewTogglerHeightHasValue ? backend.ChartOverviewTogglerHeight : parent != null ? parent.ChartOverviewTogglerHeight : 30; }
            set
            {
                backend.ChartOverviewTogglerHeight = value;
                backend.ChartOverviewTogglerHeightHasValue = true;
            }
        }

        public virtual bool ShowTickerDisplay
        {
            // True-by-default flags use parent == null || parent.X: no parent gives true,
            // otherwise the parent's resolved value. So an unset ShowTickerDisplay is true on a
            // root chart and copies the parent when one exists.
            get { return backend.ShowTickerDisplayHasValue ? backend.ShowTickerDisplay : parent == null || parent.ShowTickerDisplay; }
            set
            {
                backend.ShowTickerDisplay = value;
                backend.ShowTickerDisplayHasValue = true;
            }
        }

        public virtual bool ShowHorizontalGrid
        {
            get { return backend.ShowHorizontalGridHasValue ? backend.ShowHorizontalGrid : parent == null || parent.ShowHorizontalGrid; }
            set
            {
                backend.ShowHorizontalGrid = value;
                backend.ShowHorizontalGridHasValue = true;
            }
        }

        public virtual bool ShowVerticalGrid
        {
            // False-by-default flags use parent != null && parent.X instead: no parent gives
            // false, otherwise the parent's resolved value.
            get { return backend.ShowVerticalGridHasValue ? backend.ShowVerticalGrid : parent != null && parent.ShowVerticalGrid; }
            set
            {
                backend.ShowVerticalGrid = value;
                backend.ShowVerticalGridHasValue = true;
            }
        }

        public virtual bool ShowToolbox
        {
            get { return backend.ShowToolboxHasValue ? backend.ShowToolbox : parent == null || parent.ShowToolbox; }
            set
            {
                backend.ShowToolbox = value;
                backend.ShowToolboxHasValue = true;
            }
        }

        public virtual bool ShowOverview
        {
            get { return backend.ShowOverviewHasValue ? backend.ShowOverview : parent == null || parent.ShowOverview; }
            set
            {
                backend.ShowOverview = value;
                backend.ShowOverviewHasValue = true;
            }
        }

        public virtual ChartTooltipPosition ChartTooltipPosition
        {
            get { return backend.ChartTooltipPositionHasValue ? backend.ChartTooltipPosition : parent != null ? parent.ChartTooltipPosition : ChartTooltipPosition.TopLeft; }
            set
            {
                backend.ChartTooltipPosition = value;
                backend.ChartTooltipPositionHasValue = true;
            }
        }

        public virtual string Ticker
        {
            // Resolves to null when no level has set a ticker.
            get { return backend.TickerHasValue ? backend.Ticker : parent != null ? parent.Ticker : null; }
            set
            {
                backend.Ticker = value;
                backend.TickerHasValue = true;
            }
        }

        public virtual Guid SegmentId
        {
            // An unset SegmentId resolves to Guid.Empty at the root.
            get { return backend.SegmentIdHasValue ? backend.SegmentId : parent != null ? parent.SegmentId : default(Guid); }
            set
            {
                backend.SegmentId = value;
                backend.SegmentIdHasValue = true;
            }
        }

        public virtual ChartIntervals DefaultInterval
        {
            // Falls back to default(ChartIntervals), the enum's zero value, which is also the
            // backend field's initial value.
            get { return backend.DefaultIntervalHasValue ? backend.DefaultInterval : parent != null ? parent.DefaultInterval : default(ChartIntervals); }
            set
            {
                backend.DefaultInterval = value;
                backend.DefaultIntervalHasValue = true;
            }
        }

        public virtual BarsDisplayStyle DefaultBarsStyle
        {
            get { return backend.DefaultBarsStyleHasValue ? backend.DefaultBarsStyle : parent != null ? parent.DefaultBarsStyle : BarsDisplayStyle.Candle; }
            set
            {
                backend.DefaultBarsStyle = value;
                backend.DefaultBarsStyleHasValue = true;
            }
        }

        public virtual bool HidePrePostMarket
        {
            // Example: the root has HidePrePostMarket set to true; a child with no local value
            // returns true through the parent; after the child sets false it returns false while
            // the root still returns true.
            get { return backend.HidePrePostMarketHasValue ? backend.HidePrePostMarket : parent != null && parent.HidePrePostMarket; }
            set
            {
                backend.HidePrePostMarket = value;
                backend.HidePrePostMarketHasValue = true;
            }
        }

        public virtual RenderQuality RenderHQ
        {
            get { return backend.RenderHQHasValue ? backend.RenderHQ : parent != null ? parent.RenderHQ : RenderQuality.Fast; }
            set
            {
                backend.RenderHQ = value;
                backend.RenderHQHasValue = true;
            }
        }

        public virtual bool ShowLotPrice
        {
            get { return backend.ShowLotPriceHasValue ? backend.ShowLotPrice : parent != null && parent.ShowLotPrice; }
            set
            {
                backend.ShowLotPrice = value;
                backend.ShowLotPriceHasValue = true;
            }
        }

        public virtual bool ShowSizeInLots
        {
            get { return backend.ShowSizeInLotsHasValue ? backend.ShowSizeInLots : parent != null && parent.ShowSizeInLots; }
            set
            {
                backend.ShowSizeInLots = value;
                backend.ShowSizeInLotsHasValue = true;
            }
        }

        public virtual bool ShowFractionalLots
        {
            get { return backend.ShowFractionalLotsHasValue ? backend.ShowFractionalLots : parent == null || parent.ShowFractionalLots; }
            set
            {
                backend.ShowFractionalLots = value;
                backend.ShowFractionalLotsHasValue = true;
            }
        }

        public virtual bool ShowExecutionMarkers
        {
            get { return backend.ShowExecutionMarkersHasValue ? backend.ShowExecutionMarkers : parent == null || parent.ShowExecutionMarkers; }
            set
            {
                backend.ShowExecutionMarkers = value;
                backend.ShowExecutionMarkersHasValue = true;
            }
        }

        public virtual bool IsOrderAnnotationVisible
        {
            get { return backend.IsOrderAnnotationVisibleHasValue ? backend.IsOrderAnnotationVisible : parent == null || parent.IsOrderAnnotationVisible; }
            set
            {
                backend.IsOrderAnnotationVisible = value;
                backend.IsOrderAnnotationVisibleHasValue = true;
            }
        }

        public virtual bool IsYButtonsVisible
        {
            get { return backend.IsYButtonsVisibleHasValue ? backend.IsYButtonsVisible : parent != null && parent.IsYButtonsVisible; }
            set
            {
                backend.IsYButtonsVisible = value;
                backend.IsYButtonsVisibleHasValue = true;
            }
        }

        public virtual bool IsPositionAnnotationVisible
        {
            get { return backend.IsPositionAnnotationVisibleHasValue ? backend.IsPositionAnnotationVisible : parent == null || parent.IsPositionAnnotationVisible; }
            set
            {
                backend.IsPositionAnnotationVisible = value;
                backend.IsPositionAnnotationVisibleHasValue = true;
            }
        }

        public virtual bool IsAlertsAnnotationVisible
        {
            get { return backend.IsAlertsAnnotationVisibleHasValue ? backend.IsAlertsAnnotationVisible : parent != null && parent.IsAlertsAnnotationVisible; }
            set
            {
                backend.IsAlertsAnnotationVisible = value;
                backend.IsAlertsAnnotationVisibleHasValue = true;
            }
        }

        public virtual bool IsYesterdayCloseAnnotationVisible
        {
            // Like the other false-by-default annotation flags, this resolves to false on a root
            // chart until set.
            get { return backend.IsYesterdayCloseAnnotationVisibleHasValue ? backend.IsYesterdayCloseAnnotationVisible : parent != null && parent.IsYesterdayCloseAnnotationVisible; }
            set
            {
                backend.IsYesterdayCloseAnnotationVisible = value;
                // Setting a property marks only this level; other frontends keep their own flags,
                // so a child that has not set this value keeps following whatever this level now
                // returns.
                backend.IsYesterdayCloseAnnotationVisibleHasValue = true;
            }
        }
    }
}
