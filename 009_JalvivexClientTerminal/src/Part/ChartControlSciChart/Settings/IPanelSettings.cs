/*
 * Settings for one chart panel, kept as a member of a settings binding list: its series, its
 * annotations, tick intervals on both axes, its height and its render quality.
 */
using System.Collections.ObjectModel;
using Jalvivex.ClientTerminal.Framework.Collections;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings.Mgmt.Indicators;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
    public interface IPanelSettings : ISettingsBindingListMember
    {
        ObservableCollection<ISeriesSettings> Series { get; set; }
        /// <summary>
        /// Annotations are grouped under string keys, and each key maps to its own observable list
        /// of annotation settings.
        /// </summary>
        ObservableKeyedCollection<string, ObservableCollection<IAnnotationSettings>> Annotations { get; set; }

        double XTickInterval { get; set; }

        double YTickInterval { get; set; }

        double Height { get; set; }

        RenderQuality RenderHQ { get; set; }
    }
}
