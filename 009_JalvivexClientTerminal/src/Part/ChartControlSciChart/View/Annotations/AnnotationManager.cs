/*
 * Exposes a SciChart AnnotationCollection that is fed from view models. The constructor hands the
 * generic base both the collection and a converter that maps each IAnnotationViewModel to its
 * Annotation. It also keeps its own reference to the collection, so callers can bind a chart to
 * Annotations.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations
{
    public class AnnotationManager : CollectionManager<IAnnotation, IAnnotationViewModel>, IAnnotationManager
    {
        private readonly AnnotationCollection annotations;

        public AnnotationManager() : this(new AnnotationCollection())
        {
        }

        private AnnotationManager(AnnotationCollection collection) : 
            base(new Func<IAnnotationViewModel, IAnnotation>(ConvertItem), collection)
        {
            annotations = collection;
        }

        private static IAnnotation ConvertItem(IAnnotationViewModel arg)
        {
            return arg.Annotation;
        }

        public AnnotationCollection Annotations
        {
            get
            {
                return annotations;
            }
        }
    }
}
