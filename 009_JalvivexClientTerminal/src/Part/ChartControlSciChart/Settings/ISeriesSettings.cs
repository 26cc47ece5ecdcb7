using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
    /// <summary>
    /// Stored settings for one chart series: name, visibility, selection, line and fill.
    /// </summary>
    public interface ISeriesSettings : ISettingsBindingListMember
    {
        /// <summary>
        ///     Name of the series to be displayed.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        ///     Determines if a series is main in a <see cref="ToolTipView" />.
        /// </summary>
        /// <remarks>
        ///     Currently — there may be only one such series per <see cref="ChartPanelViewModel" />.
        /// </remarks>
        bool IsMain { get; set; }

        /// <summary>
        /// Turns anti-aliasing on or off for this series' drawing.
        /// </summary>
        bool AntiAliasing { get; set; }

        /// <summary>
        ///     Determines if series is shown.
        /// </summary>
        bool IsVisible { get; set; }

        /// <summary>
        ///     Determines if a series is selected.
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        ///     Series line color.
        /// </summary>
        StorableColor LineColor { get; set; }

        /// <summary>
        ///     Series line thickness.
        /// </summary>
        double LineThickness { get; set; }

        /// <summary>
        ///     Series fill color, if valid.
        /// </summary>
        StorableColor FillColor { get; set; }

        /// <summary>
        ///     A dirty hack for <see cref="BarsRepresentationSettings" />. The color should be applied to either <see cref="FillColor" />
        ///     or <see cref="LineColor" /> because display mode can change, but our representation settings are representation-independent.
        /// </summary>
        bool IsColorUnifiedWithBars { get; set; }
    }
}
