/*
 * Extends the shared annotation settings (type, coordinates, line color and thickness) with a
 * box's background color and corner radius.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Box
{
    public interface IBoxAnnotationSettings : Settings.IAnnotationSettings
    {
        // ReSharper disable UnusedMember.Global
        StorableColor BackgroundColor { get; set; }
        double CornerRadius { get; set; }
        // ReSharper restore UnusedMember.Global
    }
}
