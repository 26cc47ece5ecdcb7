/*
 * Declares the callbacks a chart structure tree receives when panel, series or annotation settings
 * are added, removed, moved or changed. Each of the three groups offers the same four
 * notifications. Panel callbacks pass the PanelSettings directly, while series and annotation
 * callbacks also pass a PanelSettingsViewModel as the panel they belong to.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;

namespace Jalvivex.ClientTerminal.Part.ChartStructureControl
{
    /// <summary>
    /// UI-side callbacks for the chart structure tree. All are queued asynchronously, and the
    /// indexes are positions in the source collections.
    /// </summary>
    public interface IChartStructureControlViewModelUI
    {
        [IsAsync] void OnPanelAdded(PanelSettings item, int index);
        /// <summary>
        /// oldindex is the position the panel held before it was removed.
        /// </summary>
        [IsAsync] void OnPanelRemoved(PanelSettings item, int oldindex);
        /// <summary>
        /// A move gives both the old and the new position, so a handler can relocate the existing
        /// node.
        /// </summary>
        [IsAsync] void OnPanelMoved(PanelSettings item, int oldindex, int newindex);
        /// <summary>
        /// propertyName names the changed property; the item keeps its position.
        /// </summary>
        [IsAsync] void OnPanelChanged(PanelSettings item, string propertyName);

        /// <summary>
        /// Series callbacks also pass the panel view model, which locates the parent node in the
        /// tree.
        /// </summary>
        [IsAsync] void OnSeriesAdded(PanelSettingsViewModel panel, ISeriesSettings item, int index);
        [IsAsync] void OnSeriesRemoved(PanelSettingsViewModel panel, ISeriesSettings item, int oldindex);
        [IsAsync] void OnSeriesMoved(PanelSettingsViewModel panel, ISeriesSettings item, int oldindex, int newindex);
        [IsAsync] void OnSeriesChanged(PanelSettingsViewModel panel, ISeriesSettings item, string propertyName);

        /// <summary>
        /// The annotation callbacks also pass the ticker.
        /// </summary>
        [IsAsync] void OnAnnotationAdded(PanelSettingsViewModel panel, IAnnotationSettings item, int index, string ticker);
        [IsAsync] void OnAnnotationRemoved(PanelSettingsViewModel panel, IAnnotationSettings item, int oldindex, string ticker);
        [IsAsync] void OnAnnotationMoved(PanelSettingsViewModel panel, IAnnotationSettings item, int oldindex, int newindex, string ticker);
        [IsAsync] void OnAnnotationChanged(PanelSettingsViewModel panel, IAnnotationSettings item, string propertyName, string ticker);
    }
}
