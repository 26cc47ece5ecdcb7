/*
 * Xy series settings for an indicator. They hold the indicator Type, its parameters as a
 * string-keyed dictionary of objects, and a settable ParentSettings link to other series settings.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Xy;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator
{
    public interface IIndicatorSeriesSettings : ISettingsBindingListMember, IXySeriesSettings
    {
        Type IndicatorType { get; set; }
        IDictionary<string, object> IndicatorParameters { get; set; }
        ISeriesSettings ParentSettings { get; set; }
    }
}
