/*
 * Combines the generic collection manager over SciChart annotations and their view models with
 * disposal, and exposes a SciChart AnnotationCollection.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations
{
    public interface IAnnotationManager : ICollectionManager<IAnnotation, IAnnotationViewModel>, IDisposable
    {
        AnnotationCollection Annotations { get; }
    }
}
