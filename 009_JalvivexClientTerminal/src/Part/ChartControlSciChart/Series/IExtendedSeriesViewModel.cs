/*
 * Series view model that also supplies chart decorations: a last value marker annotation, a market
 * state annotation block, and further annotation blocks.
 */
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series
{
    public interface IExtendedSeriesViewModel : ISeriesViewModel
    {
        IAnnotation LastValueMarker { get; }

        View.Annotations.MarketStateMarkers.MarketStateAnnotationBlock MarketStates { get; }

        System.Collections.Generic.IEnumerable<View.Annotations.Block.AnnotationBlock> AdditionalAnnotations { get; }
    }
}
