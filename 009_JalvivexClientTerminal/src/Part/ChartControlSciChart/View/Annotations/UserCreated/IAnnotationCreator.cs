using System;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated
{
    /// <summary>
    ///     Examples of usage:
    ///     <code>
    /// 	var lineAnnotation = AddAnnotation(typeof (HorizontalLineAnnotation));
    /// 	lineAnnotation.Y1 = 80;
    /// 	
    /// 	var boxAnnotation = AddAnnotation(typeof (BoxAnnotation));
    /// 	boxAnnotation.X1 = 0.2;
    /// 	boxAnnotation.X2 = 0.4;
    /// 	boxAnnotation.Y1 = 105;
    /// 	boxAnnotation.Y2 = 120;
    /// 	
    /// 	var textAnnotation = AddAnnotation(typeof (TextAnnotation));
    /// 	textAnnotation.Text = "Inspirational Text!";
    /// 	textAnnotation.X1 = 0.6;
    /// 	textAnnotation.Y1 = .5;
    /// </code>
    /// </summary>
    public interface IAnnotationCreator
    {
        /// <summary>
        /// Creates an annotation of the given SciChart annotation type and returns it so its
        /// coordinates can be set.
        /// </summary>
        IAnnotation AddAnnotation(Type annotationType);
        /// <summary>
        /// Returns false if the annotation was not removed.
        /// </summary>
        bool RemoveAnnotation(IAnnotation annotation);
    }
}
