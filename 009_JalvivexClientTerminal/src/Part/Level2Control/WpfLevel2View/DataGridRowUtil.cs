/*
 * Defines an attached Brush property named OrderBackground that can be set and read on any
 * UIElement.
 */
using System.Windows;
using System.Windows.Media;

namespace Jalvivex.ClientTerminal.Part.Level2Control.WpfLevel2View
{
    public static class DataGridRowUtil
    {
        /// <summary>
        /// Defaults to null when never set. The getter casts the stored value back to Brush.
        /// </summary>
        public static readonly DependencyProperty OrderBackgroundProperty = DependencyProperty.RegisterAttached(
            "OrderBackground",
            typeof(Brush),
            typeof(DataGridRowUtil),
            new PropertyMetadata(null));

        public static void SetOrderBackground(UIElement element, Brush value)
        {
            element.SetValue(OrderBackgroundProperty, value);
        }

        public static Brush GetOrderBackground(UIElement element)
        {
            return (Brush) element.GetValue(OrderBackgroundProperty);
        }
    }
}
