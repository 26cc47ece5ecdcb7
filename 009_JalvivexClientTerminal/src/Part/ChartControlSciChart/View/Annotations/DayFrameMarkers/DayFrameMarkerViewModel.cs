/*
 * Builds a faint vertical line annotation at a given bar index, drawn on the chart background and
 * spanning the full plot height.
 */
#region using

using System;
using System.Windows;
using System.Windows.Media;
using Jalvivex.ClientTerminal.Framework.Wpf.Services;
using SciChart.Charting.Visuals.Annotations;

#endregion

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.DayFrameMarkers
{
    public class DayFrameMarkerViewModel : IAnnotationViewModel

    {
        /// <summary>
        /// Read once, on first use, from the application resource
        /// ChartVerticalAnnotationsBackground, which must exist and be a SolidColorBrush; every
        /// marker shares it.
        /// </summary>
        private static readonly Lazy<Color> baseColor = new Lazy<Color>(
            () => ((SolidColorBrush) System.Windows.Application.Current.Resources["ChartVerticalAnnotationsBackground"])
                .Color);
    #region Constructors and Destructors
    public DayFrameMarkerViewModel(int index)
    {
        // RelativeY mode with Y1 0 and Y2 1 spans the whole height; the stroke keeps the resource
        // color's RGB with alpha 25 of 255, about 10% opacity.
        annotation = new VerticalLineAnnotation
        {
            Padding = new Thickness(0),
            AnnotationCanvas = AnnotationCanvas.Background,
            Stroke = BrushManager
                .GetSolidColorBrush(Color.FromArgb((byte)25, baseColor.Value.R, baseColor.Value.G,
                    baseColor.Value.B)),
            StrokeThickness = 1,
            SnapsToDevicePixels = true,
            CoordinateMode = AnnotationCoordinateMode.RelativeY,
            Y1 = 0.0,
            Y2 = 1.0,
            VerticalAlignment = VerticalAlignment.Center
        };
        annotation.X1 = index;
    }

    #endregion

    #region Public Properties

    public IAnnotation Annotation => annotation;

    #endregion


    private readonly VerticalLineAnnotation annotation;
}
}
