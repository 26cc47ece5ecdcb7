/*
 * Disposable order entry view that exposes its ChartOrderEntryViewModel.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.ChartOrderEntryControl
{
    public interface IChartOrderEntryView : IDisposable
    {
        ChartOrderEntryViewModel ViewModel { get; }
    }
}
