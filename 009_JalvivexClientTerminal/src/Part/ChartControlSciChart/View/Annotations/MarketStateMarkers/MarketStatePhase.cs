/*
 * Represents one trade schedule phase as a background box annotation spanning the phase's start to
 * end times over the full plot height. The constructor stores the times, reads market-open state
 * and event type from the schedule event, then builds the box; setting PhaseStart or PhaseEnd
 * later moves its edges. Fill depends only on the event type, using brushes shared by all
 * instances.
 */
#region using

using System;
using System.Windows.Media;
using Jalvivex.ClientTerminal.Framework.Wpf.Services;
using Jalvivex.Common.TradeSchedule;
using SciChart.Charting.Visuals.Annotations;

#endregion

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.MarketStateMarkers
{
    public class MarketStatePhase : IAnnotationViewModel
    {
        #region Public Properties
    /// <summary>
    /// If false - it will be symbol not traded
    /// </summary>
    public bool IsMarketOpen
    {
        get { return isMarketOpen; }
    }
        #endregion

        #region Public Events

        #endregion

        #region Constructors and Destructors

        public MarketStatePhase(DateTime phaseStart, DateTime phaseEnd, TradeScheduleEvent scheduleEvent)
        {
            this.phaseStart = phaseStart;
            this.phaseEnd = phaseEnd;
            // This value is only exposed through IsMarketOpen; the fill ignores it.
            isMarketOpen = scheduleEvent.IsMarketOpen();
            eventType = scheduleEvent.Type;
            CreateAnnotation();
        }

        #endregion

    #region Private Constants and Statics
        

        /// <summary>
        /// Called by both setters, so each change to either bound moves the box at once.
        /// </summary>
        private void UpdateAnnotation()
        {
            annotation.X1 = PhaseStart;
            annotation.X2 = PhaseEnd;
        }

        private void CreateAnnotation()
        {
            // RelativeY with Y1 0 and Y2 1 spans the full height; a transparent zero-width border
            // leaves only the background fill visible.
            annotation = new BoxAnnotation
            {
                X1 = phaseStart,
                X2 = phaseEnd,
                Y1 = 0,
                Y2 = 1,
                CoordinateMode = AnnotationCoordinateMode.RelativeY,
                AnnotationCanvas = AnnotationCanvas.Background,
                Background = GetBackground(),
                BorderBrush = Brushes.Transparent,
                BorderThickness = new System.Windows.Thickness(0),
                Padding = new System.Windows.Thickness(1)
            };
        }

        private Brush GetBackground()
        {
            // The four session types PreMarket, Trading, AdditionalTrading and PostMarket get the
            // faint fill; Undefined and any other type get the fully transparent brush.
            switch (eventType)
            {
                case TradeScheduleEventType.Undefined:
                    return emptyColor.Value;
                case TradeScheduleEventType.PreMarket:
                case TradeScheduleEventType.Trading:
                case TradeScheduleEventType.AdditionalTrading:
                case TradeScheduleEventType.PostMarket:
                    return filledColor.Value;
                default:
                    return emptyColor.Value;
            }
        }
    #endregion

    #region Public Properties

    public DateTime PhaseStart
    {
        get { return phaseStart; }
        set
        {
            phaseStart = value;
            UpdateAnnotation();
        }
    }

    public DateTime PhaseEnd
    {
        get { return phaseEnd; }
        set
        {
            phaseEnd = value;
            UpdateAnnotation();
        }
    }

    public IAnnotation Annotation
    {
        get { return annotation; }
    }

    #endregion

    private readonly bool isMarketOpen;
    private DateTime phaseStart;
    private DateTime phaseEnd;
    private readonly TradeScheduleEventType eventType;
    private IAnnotation annotation;
    /// <summary>
    /// Resource color read lazily on first brush use; the application must define
    /// ChartVerticalAnnotationsBackground as a SolidColorBrush.
    /// </summary>
    private static readonly Lazy<Color> baseColor = new Lazy<Color>(() => ((SolidColorBrush)System.Windows.Application.Current.Resources["ChartVerticalAnnotationsBackground"]).Color);
    /// <summary>
    /// The filled brush keeps the base RGB with alpha 12 of 255, about 5% opacity; the empty brush
    /// below uses alpha 0, so it paints nothing.
    /// </summary>
    private static readonly Lazy<SolidColorBrush> filledColor = new Lazy<SolidColorBrush>(() => BrushManager.GetSolidColorBrush(Color.FromArgb((byte)12, baseColor.Value.R, baseColor.Value.G, baseColor.Value.B)));
    private static readonly Lazy<SolidColorBrush> emptyColor = new Lazy<SolidColorBrush>(() => BrushManager.GetSolidColorBrush(Color.FromArgb((byte)0, baseColor.Value.R, baseColor.Value.G, baseColor.Value.B)));
    }
}
