using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
    /// <summary>
    /// Stored settings for one annotation on a chart panel; as a binding list member it can sit in
    /// a settings collection that reports changes.
    /// </summary>
    public interface IAnnotationSettings : ISettingsBindingListMember
    {
        // ReSharper disable UnusedMember.Global
        // ReSharper disable IdentifierTypo
        /// <summary>
        ///     Type of the annotation: vertical line, horizontal line, box, etc.
        /// </summary>
        System.Type Type { get; set; }

        /// <summary>
        ///     Determines if an annotation shown or not.
        /// </summary>
        bool IsVisible { get; set; }

        /// <summary>
        ///     Determines if an annotation is selected.
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        ///     Determines if an annotation is editable.
        /// </summary>
        bool IsEditable { get; set; }

        /// <summary>
        ///     Determines if coordinates are absolute or relative.
        /// </summary>
        AnnotationSurface Surface { get; set; }

        /// <summary>
        ///     Determines whether provided <see cref="X1" />/<see cref="Y1" /> values are percentages or absolute numerical
        ///     values.
        /// </summary>
        AnnotationCoordinates Coordinates { get; set; }

        /// <summary>
        ///     X-coordinate of the top-left annotation corner.
        /// </summary>
        double X1 { get; set; }

        /// <summary>
        ///     Y-coordinate of the top-left annotation corner.
        /// </summary>
        double Y1 { get; set; }

        /// <summary>
        ///     X-coordinate of the bottom-right annotation corner.
        /// </summary>
        double X2 { get; set; }

        /// <summary>
        ///     Y-coordinate of the bottom-right annotation corner.
        /// </summary>
        double Y2 { get; set; }

        /// <summary>
        ///     Color of the annotation line.
        /// </summary>
        StorableColor LineColor { get; set; }

        /// <summary>
        ///     Thickness of the annotation line.
        /// </summary>
        double LineThickness { get; set; }
        // ReSharper restore IdentifierTypo
        // ReSharper restore UnusedMember.Global
    }
}
