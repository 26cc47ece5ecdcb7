/*
 * Holds what an indicator series needs: the provider type to instantiate, its named parameters,
 * the parent series settings it is computed from, and an XY display style. Each setter stores the
 * new value and then raises a property-changed notification, using an expression that names the
 * property. By default the indicator type is the DateTime SMA provider and the parameter
 * dictionary is empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;

using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Single.FromSingle;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Xy;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.Common.Data.History;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator
{
    /// <summary>
    /// The debugger shows each instance by its Name, for example Indicator "SMA 20".
    /// </summary>
    [DebuggerDisplay("Indicator \"{Name}\"")]
    public class IndicatorSeriesSettings : SeriesSettings, IIndicatorSeriesSettings
    {
        protected ISeriesSettings parentSettings;
        protected XyDisplayStyle displayStyle;

        protected Type indicatorType = typeof(SmaIndicatorDataProvider<DateTime>);

        /// <summary>
        /// Parameter values keyed by name. Only replacing the whole dictionary through the setter
        /// raises a notification; adding or changing entries does not.
        /// </summary>
        protected IDictionary<string, object> indicatorParameters = new Dictionary<string, object>();

        public virtual Type IndicatorType
        {
            get { return indicatorType; }
            set
            {
                indicatorType = value;
                // There is no equality check, so assigning the same type again still raises the
                // notification.
                this.NotifyPropertyChanged(() => IndicatorType);
            }
        }

        public virtual IDictionary<string, object> IndicatorParameters
        {
            get { return indicatorParameters; }
            set
            {
                indicatorParameters = value;
                this.NotifyPropertyChanged(() => IndicatorParameters);
            }
        }

        public virtual ISeriesSettings ParentSettings
        {
            get { return parentSettings; }
            set
            {
                parentSettings = value;
                this.NotifyPropertyChanged(() => ParentSettings);
            }
        }

        public virtual XyDisplayStyle DisplayStyle
        {
            get { return displayStyle; }
            set
            {
                displayStyle = value;
                this.NotifyPropertyChanged(() => DisplayStyle);
            }
        }
    }
}
