/*
 * Adds a bound double to the Base thickness on the side chosen by Element, or on all four sides
 * for All; ConvertBack subtracts Base again to recover the number.
 */
namespace Jalvivex.ClientTerminal.Framework.Wpf.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    [ValueConversion(typeof(double), typeof(Thickness))]
    public class WidthToThicknessConverter : IValueConverter
    {
        #region Properties

        public ThicknessElement Element { get; set; }

        public Thickness Base { get; set; }

        #endregion

        #region Implementation of IValueConverter

        /// <summary>
        /// With Base (1,2,3,4) and value 5, Element Top gives (1,7,3,4) and All gives (6,7,8,9).
        /// Any non-double, even a boxed int, throws InvalidOperationException; an Element matching
        /// none of Left, Top, Right, Bottom or All returns Base unchanged.
        /// </summary>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is double))
            {
                throw new InvalidOperationException("Value should be boolean.");
            }

            double width = (double)value;

            if (this.Element == ThicknessElement.All)
            {
                return new Thickness(width + this.Base.Left, width + this.Base.Top, width + this.Base.Right, width + this.Base.Bottom);
            }

            return new Thickness(
                this.Base.Left + (this.Element == ThicknessElement.Left ? width : 0),
                this.Base.Top + (this.Element == ThicknessElement.Top ? width : 0),
                this.Base.Right + (this.Element == ThicknessElement.Right ? width : 0),
                this.Base.Bottom + (this.Element == ThicknessElement.Bottom ? width : 0));
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Thickness))
            {
                throw new InvalidOperationException("Value should be boolean.");
            }

            Thickness thickness = (Thickness)value;

            // All reads back the Left side only, so (6,7,8,9) over Base (1,2,3,4) yields 5; an
            // unrecognized Element throws instead of returning a value.
            switch (this.Element)
            {
                case ThicknessElement.Left:
                case ThicknessElement.All:
                    return thickness.Left - this.Base.Left;
                case ThicknessElement.Top:
                    return thickness.Top - this.Base.Top;
                case ThicknessElement.Right:
                    return thickness.Right - this.Base.Right;
                case ThicknessElement.Bottom:
                    return thickness.Bottom - this.Base.Bottom;
                default:
                    throw new InvalidOperationException("Invalid Element property value");
            }
        }

        #endregion
    }
}
