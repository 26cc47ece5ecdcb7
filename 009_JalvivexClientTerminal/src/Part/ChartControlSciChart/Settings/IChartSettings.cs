using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View;
using Jalvivex.ClientTerminal.Part.ChartTooltipControl;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
    /// <summary>
    /// Chart settings shared by the stored backend form and the bindable frontend form, so both
    /// expose the same members.
    /// </summary>
    public interface IChartSettings
    {
        ChartAutoScrollType ScrollMode { get; set; }
        SavableChartZoomInterval Zoom { get; set; }
        /// <summary>
        /// Kept as a percentage, not a fraction.
        /// </summary>
        double MaxEmptySpacePercent { get; set; }

        ChartMouseInteractionMode MouseInteractionMode { get; set; }

        /// <summary>
        ///     Type of the currently selected annotation.
        /// </summary>
        System.Type AnnotationType { get; set; }

        double ChartOverviewTogglerHeight { get; set; }
        bool ShowTickerDisplay { get; set; }
        bool ShowHorizontalGrid { get; set; }
        bool ShowVerticalGrid { get; set; }
        bool ShowToolbox { get; set; }
        bool ShowOverview { get; set; }

        ChartTooltipPosition ChartTooltipPosition { get; set; }

        /// <summary>
        ///     Ticker of the main asset in the chart.
        /// </summary>
        string Ticker { get; set; }

        /// <summary>
        ///     Id of the instrument segment for the chart characteristics.
        /// </summary>
        System.Guid SegmentId { get; set; }

        ChartIntervals DefaultInterval { get; set; }

        BarsDisplayStyle DefaultBarsStyle { get; set; }

        /// <summary>
        /// When set, bars outside the regular trading session are hidden.
        /// </summary>
        bool HidePrePostMarket { get; set; }

        /// <summary>
        /// Chart-wide render quality; panels also carry their own value.
        /// </summary>
        RenderQuality RenderHQ { get; set; }

        bool ShowLotPrice { get; set; }
        bool ShowSizeInLots { get; set; }
        bool ShowFractionalLots { get; set; }

        bool ShowExecutionMarkers { get; set; }

        // ReSharper disable IdentifierTypo
        bool IsOrderAnnotationVisible { get; set; }
        // ReSharper restore IdentifierTypo

        bool IsYButtonsVisible { get; set; }

        // ReSharper disable IdentifierTypo
        bool IsPositionAnnotationVisible { get; set; }
        // ReSharper restore IdentifierTypo

        // ReSharper disable once IdentifierTypo
        bool IsAlertsAnnotationVisible { get; set; }

        bool IsYesterdayCloseAnnotationVisible { get; set; }
    }
}
