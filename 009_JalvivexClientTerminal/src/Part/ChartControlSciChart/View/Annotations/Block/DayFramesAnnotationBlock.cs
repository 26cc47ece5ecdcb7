/*
 * Adds a day-frame marker view model for a bar index unless an existing item's X1 already equals
 * that index, so repeated calls add nothing.
 */
using System.Linq;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.DayFrameMarkers;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Block
{
    public class DayFramesAnnotationBlock: AnnotationBlock
    {
        public void InsertFrameAt(int newIndex)
        {
            if (ItemCollection.All(frame => !frame.Annotation.X1.Equals(newIndex)))
            {

                ItemCollection.Add(new DayFrameMarkerViewModel(newIndex));

            }

        }
    }
}
