using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Xy;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using System;

namespace Jalvivex.ClientTerminal.Part.ChartStructureControl.Items.IconHelpers
{
    /// <summary>
    /// Base class for helpers that pick an icon for series settings
    /// </summary>
    public abstract class SeriesIconHelper
    {
        /// <summary>
        /// Name of the settings property the icon depends on
        /// </summary>
        public abstract string IconPropertyName
        {
            get;
        }

        /// <summary>
        /// Creates helper instance that matched the type of the series settings
        /// </summary>
        public static SeriesIconHelper CreateHelper(ISeriesSettings baseValue)
        {
            // Bars is tested before XY, so settings that implement both get the bars helper.
            if (baseValue is IBarsSeriesSettings)
            {
                return new BarsSeriesIconHelper(baseValue);
            }
            else if (baseValue is IXySeriesSettings)
            {
                return new XySeriesIconHelper(baseValue);
            }

            // Only bars and XY settings are supported; any other settings type throws here, and
            // null input throws NullReferenceException.
            throw new InvalidOperationException("Icon helper not found for type " + baseValue.GetType());
        }

        /// <summary>
        /// Returns the icon type for the series settings
        /// </summary>
        public abstract ItemIconType GetIconType();
    }
}
