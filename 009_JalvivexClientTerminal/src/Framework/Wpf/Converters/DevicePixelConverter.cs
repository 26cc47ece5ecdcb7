/*
 * Converts a length between WPF device-independent units and physical pixels of the display that
 * holds a reference visual. The presentation source is captured once at construction. Each
 * conversion applies its composition target's TransformToDevice matrix to a vector along the
 * chosen axis only. With no composition target the value passes through unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;


namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
    [ValueConversion(typeof(double), typeof(double))]
    public class DevicePixelConverter : IValueConverter
    {
        private readonly LengthDirection direction;
        private readonly PresentationSource presentationSource;

        /// <param name="direction">Conversion direction.</param>
        /// <param name="deviceVisual">Device to use as reference for pixel size.</param>
        public DevicePixelConverter(LengthDirection direction, Visual deviceVisual)
        {
            this.direction = direction;
            // The visual must already be connected to a presentation source here, because Convert
            // dereferences the captured source without a null check.
            this.presentationSource = PresentationSource.FromVisual(deviceVisual);
        }

        private double Convert(double wpfPixels)
        {
            Matrix matrix;
            CompositionTarget target = this.presentationSource.CompositionTarget;
            if (target != null)
            {
                matrix = target.TransformToDevice;
            }
            else
            {
                return wpfPixels;
            }

            var wpfVector = new Vector(
                x: this.direction == LengthDirection.Horizontal ? wpfPixels : 0.0,
                y: this.direction == LengthDirection.Vertical ? wpfPixels : 0.0);
            Vector deviceVector = matrix.Transform(wpfVector);

            switch (this.direction)
            {
                case LengthDirection.Vertical:
                    return deviceVector.Y;
                case LengthDirection.Horizontal:
                    return deviceVector.X;
                default:
                    throw new InvalidOperationException("Unsupported vector direction " + this.direction);
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var wpfPixels = (double)value;
            return this.Convert(wpfPixels);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var devicePixels = (double)value;
            // The scale is found by running the device value forward: at a 1.5 scale, 150 gives
            // 225 / 150 = 1.5, and 150 / 1.5 returns 100.
            double deviceToWpfRatio = this.Convert(wpfPixels: devicePixels) / devicePixels;
            return devicePixels / deviceToWpfRatio;
        }
    }

}
