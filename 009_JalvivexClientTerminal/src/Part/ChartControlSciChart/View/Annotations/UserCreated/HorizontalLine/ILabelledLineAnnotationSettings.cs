using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.HorizontalLine
{
    /// <summary>
    /// Where a line annotation's label is drawn. Values are stored by position, so any new value
    /// goes at the end.
    /// </summary>
    public enum AnnotationLabelPlacement
    {
        // ReSharper disable InconsistentNaming
        // ReSharper disable UnusedMember.Global
        Right,
        TopRight,
        BottomRight,
        Bottom,
        Left,
        TopLeft,
        BottomLeft,
        Top,
        /// <summary>
        /// Axis places the label on the axis, not next to the line.
        /// </summary>
        Axis,
        Auto
        // ReSharper restore UnusedMember.Global
        // ReSharper restore InconsistentNaming
    }

    public interface ILabelledLineAnnotationSettings : Settings.IAnnotationSettings
    {
        // ReSharper disable once UnusedMember.Global
        AnnotationLabelPlacement LabelPlacement { get; set; }
        bool ShowLabel { get; set; }
    }
}
