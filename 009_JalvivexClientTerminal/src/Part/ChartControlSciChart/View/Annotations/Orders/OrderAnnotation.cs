/*
 * Draws an order as a horizontal line across the whole chart width, and exposes the base class's
 * protected formatted label as a public read-only property.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.HorizontalLine;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using SciChart.Charting;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Orders
{
    public class OrderAnnotation : CustomHorizontalLineAnnotation
    {        
        public OrderAnnotation()
        {
            // With RelativeX, X1 = 0 and X2 = 1 pin the line to the left and right edges, so it
            // stays full width whatever the visible X range.
            X1 = 0;
            X2 = 1;
            CoordinateMode = AnnotationCoordinateMode.RelativeX;
        }

        /// <summary>
        /// Read-only pass-through of the protected FormattedLabel from the base class.
        /// </summary>
        public string PublicFormattedLabel => FormattedLabel;
    }
}
