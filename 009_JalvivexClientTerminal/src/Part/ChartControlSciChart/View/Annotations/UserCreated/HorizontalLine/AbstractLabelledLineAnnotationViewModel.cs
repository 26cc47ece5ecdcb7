/*
 * Adds label handling to the line annotation view model: after the inherited line bindings, the
 * annotation's label visibility is bound two-way to the settings' ShowLabel, and its label
 * placement is bound to LabelPlacement through a converter. The binding paths and the converter
 * are created once in the static constructor. Because they are static fields of a generic class,
 * each closed TAnnotation type gets its own copies.
 */
using System.Linq.Expressions;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Converters;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Line;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils;
using Jalvivex.Common.Utils;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.HorizontalLine
{
    public class AbstractLabelledLineAnnotationViewModel<TAnnotation> : AbstractLineAnnotationViewModel<TAnnotation>
        where TAnnotation : LineAnnotationWithLabelsBase, new()
    {
        static AbstractLabelledLineAnnotationViewModel()
        {
            // Paths come from the ILabelledLineAnnotationSettings members, so the settings object
            // bound as Source must expose ShowLabel and LabelPlacement under these names.
            showLabelName = Property.NameOf(() => default(ILabelledLineAnnotationSettings).ShowLabel);
            labelPlacementName = Property.NameOf(() => default(ILabelledLineAnnotationSettings).LabelPlacement);
            labelPlacementConverter = new AnnotationLabelPlacementConverter();
        }

        protected AbstractLabelledLineAnnotationViewModel(AnnotationSettings annotationSettings,
            IPanelCoordinateValueProvider coordinateValueProvider, IPanelLayerContext context)
            : base(annotationSettings, coordinateValueProvider, context)
        {

        }

        protected override TAnnotation SetUpAnnotation(TAnnotation annotation)
        {
            // Base setup runs first, and the instance it returns is the one bound and returned
            // here, so the line bindings and label bindings end up on the same object.
            annotation = base.SetUpAnnotation(annotation);
            annotation.SetBinding(LineAnnotationWithLabelsBase.ShowLabelProperty,
                new Binding(showLabelName) {Source = AnnotationSettings, Mode = BindingMode.TwoWay});
            // No Mode is given, so the dependency property's default binding mode applies.
            annotation.SetBinding(LineAnnotationWithLabelsBase.LabelPlacementProperty,
                new Binding(labelPlacementName) {Source = AnnotationSettings, Converter = labelPlacementConverter});
            return annotation;
        }

        private static readonly string showLabelName;
        private static readonly string labelPlacementName;
        private static readonly AnnotationLabelPlacementConverter labelPlacementConverter;
    }
}
