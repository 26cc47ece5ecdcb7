/*
 * Wraps an existing annotation as a view model for annotation blocks and exposes it unchanged; the
 * reference is fixed at construction.
 */
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Block
{
    public class SimpleAnnotationViewModel: IAnnotationViewModel
    {
        private readonly IAnnotation annotation;

        public SimpleAnnotationViewModel(IAnnotation annotation)
        {
            this.annotation = annotation;
        }

        public IAnnotation Annotation => annotation;
    }
}
