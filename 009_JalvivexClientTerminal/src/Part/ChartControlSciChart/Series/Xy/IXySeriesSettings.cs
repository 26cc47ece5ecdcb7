/*
 * Series settings with an Xy display style chosen from columns, line, mountain and impulse, plus
 * scatter and two digital styles that are hidden from browsing.
 */
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.Common.Utils;
using SciChart.Charting;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Xy
{
    public interface IXySeriesSettings : ISeriesSettings, ISettingsBindingListMember
    {
        XyDisplayStyle DisplayStyle { get; set; }
    }

    public enum XyDisplayStyle
    {
        [UniversalDisplayName]
        Columns,
        [UniversalDisplayName]
        Line,
        [UniversalDisplayName]
        Mountain,
        [UniversalDisplayName]
        Impulse,
        /// <summary>
        /// Scatter has no display name attribute and is Browsable(false), like the two digital
        /// styles after it.
        /// </summary>
        [Browsable(false)]
        Scatter,
        [UniversalDisplayName("Digital line")]
        [Browsable(false)]
        DigitalLine,
        [UniversalDisplayName("Digital mountain")]
        [Browsable(false)]
        DigitalMountain
    }
}
