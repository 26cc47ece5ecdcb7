/*
 * UI-side yesterday-close line: it is added from a close price and an int request value, refreshed
 * for lot size, or cleared.
 */
namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.YesterdayCloseAnnotation
{
    public interface IYesterdayCloseAnnotationBlockUi
    {
        void AddAnnotation(double closePrice, int request);
        void UpdateAnnotationLotSize();
        void ClearAnnotations();
    }
}
