/*
 * A WPF selector for IndicatorItem values that adds nothing to SimpleWpfSelector.
 */
using Jalvivex.ClientTerminal.Framework.Wpf.Controls.Selector;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings.Mgmt.Indicators;

namespace Jalvivex.ClientTerminal.Part.ChartFormSciChart.Indicators
{
    public class IndicatorSelector : SimpleWpfSelector<IndicatorItem>
    {
    }
}
