/*
 * Custom chart annotation for execution markers that adds an IsMain dependency property, false by
 * default, which ExecutionAnnotationViewModel copies from the series settings.
 */
using System.Windows;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Executions
{
    public class ExecutionMarkerAnnotation: CustomAnnotation
    {
        public static readonly DependencyProperty IsMainProperty = DependencyProperty.Register("IsMain", typeof(bool), typeof(ExecutionMarkerAnnotation), new PropertyMetadata(false));

        public bool IsMain
        {
            get { return (bool) GetValue(IsMainProperty); }
            set { SetValue(IsMainProperty, value); }
        }
    }
}
