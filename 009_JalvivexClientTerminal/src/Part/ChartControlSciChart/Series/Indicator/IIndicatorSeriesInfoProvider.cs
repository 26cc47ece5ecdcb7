/*
 * Aggregated series info for an indicator that adds two events, one for chain changes and one for
 * indicator parameter changes.
 */
using System;
using System.ComponentModel;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Settings;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator
{
    public interface IIndicatorSeriesInfoProvider : IAggregatedSeriesInfoProvider, INotifyPropertyChanged, IDisposable
    {
        event EventHandler ChainChanged;
        event EventHandler IndicatorParametersChanged;
    }
}
