/*
 * Settings for a user-drawn box: a fill colour and a corner radius on top of the shared annotation
 * settings. Each setter raises a property-changed notification, which bound box views follow.
 */
using System.Diagnostics;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Box
{
    [DebuggerDisplay("Arrow Annotation")]
    public class BoxAnnotationSettings : AnnotationSettings, IBoxAnnotationSettings
    {
        /// <summary>
        /// The default fill is white with alpha 80 of 255, so the chart shows through the box.
        /// </summary>
        protected StorableColor backgroundColor = System.Drawing.Color.FromArgb(80, 255, 255, 255);

        protected double cornerRadius;

        public BoxAnnotationSettings()
        {
            // Boxes start with a one-unit border; lineThickness is inherited from
            // AnnotationSettings.
            lineThickness = 1;
        }

        public virtual StorableColor BackgroundColor
        {
            get => backgroundColor;
            set
            {
                backgroundColor = value;
                NotifyPropertyChanged(() => BackgroundColor);
            }
        }

        public virtual double CornerRadius
        {
            get => cornerRadius;
            set
            {
                cornerRadius = value;
                NotifyPropertyChanged(() => CornerRadius);
            }
        }
    }
}
