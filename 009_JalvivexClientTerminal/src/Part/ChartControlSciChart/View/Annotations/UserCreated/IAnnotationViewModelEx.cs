/*
 * Adds disposal and a Selected event to the basic annotation view model.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated
{
    public interface IAnnotationViewModelEx : IAnnotationViewModel, IDisposable
    {
        event EventHandler Selected;
    }
}
