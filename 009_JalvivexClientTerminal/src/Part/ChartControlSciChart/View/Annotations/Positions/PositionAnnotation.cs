/*
 * Draws the position's average price as a horizontal line that spans the full chart width through
 * relative X coordinates.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.HorizontalLine;
using SciChart.Charting;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Positions
{
    public class PositionAnnotation : CustomHorizontalLineAnnotation
    {
        public PositionAnnotation()
        {
            X1 = 0;
            X2 = 1;
            CoordinateMode = AnnotationCoordinateMode.RelativeX;
        }
    }
}
