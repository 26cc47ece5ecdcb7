/*
 * Storage-side form of the chart settings. Every property inherited from IChartSettings is paired
 * here with a bool flag of the same name plus a HasValue suffix. The panel list is held as a plain
 * List rather than the bindable list the frontend exposes.
 */
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
    public interface IChartSettingsBackend : IChartSettings, ISettingsBackend
    {
        /// <summary>
        /// A plain List of PanelSettings; IChartSettingsFrontend exposes the same data as an
        /// ISettingsBindingList instead.
        /// </summary>
        List<PanelSettings> Panels { get; set; }
        bool PanelsHasValue { get; set; }

        /// <summary>
        /// A setting added to IChartSettings needs a matching HasValue flag here so that the
        /// one-to-one pairing still holds.
        /// </summary>
        bool ScrollModeHasValue { get; set; }
        bool ZoomHasValue { get; set; }
        bool MaxEmptySpacePercentHasValue { get; set; }

        bool MouseInteractionModeHasValue { get; set; }

        bool AnnotationTypeHasValue { get; set; }

        bool ChartOverviewTogglerHeightHasValue { get; set; }
        bool ShowTickerDisplayHasValue { get; set; }
        bool ShowHorizontalGridHasValue { get; set; }
        bool ShowVerticalGridHasValue { get; set; }
        bool ShowToolboxHasValue { get; set; }
        bool ShowOverviewHasValue { get; set; }

        bool ChartTooltipPositionHasValue { get; set; }

        bool TickerHasValue { get; set; }
        bool SegmentIdHasValue { get; set; }
        bool DefaultIntervalHasValue { get; set; }

        bool DefaultBarsStyleHasValue { get; set; }
        bool HidePrePostMarketHasValue { get; set; }

        bool RenderHQHasValue { get; set; }

        bool ShowLotPriceHasValue { get; set; }
        bool ShowSizeInLotsHasValue { get; set; }
        bool ShowFractionalLotsHasValue { get; set; }

        bool ShowExecutionMarkersHasValue { get; set; }

        bool IsOrderAnnotationVisibleHasValue { get; set; }

        bool IsYButtonsVisibleHasValue { get; set; }

        bool IsPositionAnnotationVisibleHasValue { get; set; }

        bool IsAlertsAnnotationVisibleHasValue { get; set; }

        bool IsYesterdayCloseAnnotationVisibleHasValue { get; set; }
    }
}
