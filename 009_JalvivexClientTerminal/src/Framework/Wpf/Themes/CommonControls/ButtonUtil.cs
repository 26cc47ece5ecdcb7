/*
 * Registers attached properties that store a CornerRadius and a set of brushes, named for normal,
 * hover, focused, pressed and disabled looks, on any UIElement. Each property follows the same
 * pattern of a registered field plus static Set and Get accessors that only write and read the
 * value. None has a change callback or validation, so storing a value does nothing by itself; only
 * code that reads these properties gives them an effect.
 */
using System.Windows;
using System.Windows.Media;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Themes.CommonControls
{
    public static class ButtonUtil
    {
        /// <summary>
        /// The default is new CornerRadius(), all four radii zero; CornerRadius is a struct, so the
        /// getter's cast never sees null.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(ButtonUtil), new PropertyMetadata(new CornerRadius()));

        /// <summary>
        /// Taking UIElement limits XAML attachment to UIElement targets, and XAML finds the
        /// property only because the registered name matches the Set and Get suffix.
        /// </summary>
        public static void SetCornerRadius(UIElement element, CornerRadius value)
        {
            element.SetValue(CornerRadiusProperty, value);
        }

        public static CornerRadius GetCornerRadius(UIElement element)
        {
            return (CornerRadius)element.GetValue(CornerRadiusProperty);
        }

        /// <summary>
        /// Brushes default to null, so each getter returns null until a brush is set on that
        /// element.
        /// </summary>
        public static readonly DependencyProperty HoverBorderProperty = DependencyProperty.RegisterAttached("HoverBorder", typeof(Brush), typeof(ButtonUtil), new PropertyMetadata(null));

        public static void SetHoverBorder(UIElement element, Brush value)
        {
            element.SetValue(HoverBorderProperty, value);
        }

        /// <summary>
        /// Reads through GetValue, so a value from a style setter or binding is returned as well as
        /// one set locally.
        /// </summary>
        public static Brush GetHoverBorder(UIElement element)
        {
            return (Brush)element.GetValue(HoverBorderProperty);
        }

        public static readonly DependencyProperty NormalBorderProperty = DependencyProperty.RegisterAttached("NormalBorder", typeof(Brush), typeof(ButtonUtil), new PropertyMetadata(null));

        public static void SetNormalBorder(UIElement element, Brush value)
        {
            element.SetValue(NormalBorderProperty, value);
        }

        public static Brush GetNormalBorder(UIElement element)
        {
            return (Brush)element.GetValue(NormalBorderProperty);
        }

        public static readonly DependencyProperty FocusedBorderProperty = DependencyProperty.RegisterAttached("FocusedBorder", typeof(Brush), typeof(ButtonUtil), new PropertyMetadata(null));

        public static void SetFocusedBorder(UIElement element, Brush value)
        {
            element.SetValue(FocusedBorderProperty, value);
        }

        public static Brush GetFocusedBorder(UIElement element)
        {
            return (Brush)element.GetValue(FocusedBorderProperty);
        }

        /// <summary>
        /// Background brushes for the normal, focused and disabled cases are three independent
        /// properties; setting one does not fill in the others.
        /// </summary>
        public static readonly DependencyProperty NormalBackgroundProperty = DependencyProperty.RegisterAttached("NormalBackground", typeof(Brush), typeof(ButtonUtil), new PropertyMetadata(null));

        public static void SetNormalBackground(UIElement element, Brush value)
        {
            element.SetValue(NormalBackgroundProperty, value);
        }

        public static Brush GetNormalBackground(UIElement element)
        {
            return (Brush)element.GetValue(NormalBackgroundProperty);
        }

        public static readonly DependencyProperty FocusedBackgroundProperty = DependencyProperty.RegisterAttached("FocusedBackground", typeof(Brush), typeof(ButtonUtil), new PropertyMetadata(null));

        public static void SetFocusedBackground(UIElement element, Brush value)
        {
            element.SetValue(FocusedBackgroundProperty, value);
        }

        public static Brush GetFocusedBackground(UIElement element)
        {
            return (Brush)element.GetValue(FocusedBackgroundProperty);
        }

        /// <summary>
        /// Registered under the plain name Pressed, so XAML refers to it as ButtonUtil.Pressed and
        /// the accessors keep that name.
        /// </summary>
        public static readonly DependencyProperty PressedProperty = DependencyProperty.RegisterAttached("Pressed", typeof(Brush), typeof(ButtonUtil), new PropertyMetadata(null));

        public static void SetPressed(UIElement element, Brush value)
        {
            element.SetValue(PressedProperty, value);
        }

        public static Brush GetPressed(UIElement element)
        {
            return (Brush)element.GetValue(PressedProperty);
        }

        public static readonly DependencyProperty DisabledBackgroundProperty = DependencyProperty.RegisterAttached("DisabledBackground", typeof(Brush), typeof(ButtonUtil), new PropertyMetadata(null));

        public static void SetDisabledBackground(UIElement element, Brush value)
        {
            element.SetValue(DisabledBackgroundProperty, value);
        }

        public static Brush GetDisabledBackground(UIElement element)
        {
            return (Brush)element.GetValue(DisabledBackgroundProperty);
        }

        /// <summary>
        /// Setting this brush leaves the element's own Foreground property untouched; it is a
        /// separate value.
        /// </summary>
        public static readonly DependencyProperty NormalForegroundProperty = DependencyProperty.RegisterAttached("NormalForeground", typeof(Brush), typeof(ButtonUtil), new PropertyMetadata(null));

        public static void SetNormalForeground(UIElement element, Brush value)
        {
            element.SetValue(NormalForegroundProperty, value);
        }

        public static Brush GetNormalForeground(UIElement element)
        {
            return (Brush)element.GetValue(NormalForegroundProperty);
        }

        /// <summary>
        /// SetValue rejects anything but a Brush or null, since the property is registered with
        /// type Brush, so the cast in the getter holds.
        /// </summary>
        public static readonly DependencyProperty DisabledForegroundProperty = DependencyProperty.RegisterAttached("DisabledForeground", typeof(Brush), typeof(ButtonUtil), new PropertyMetadata(null));

        public static void SetDisabledForeground(UIElement element, Brush value)
        {
            element.SetValue(DisabledForegroundProperty, value);
        }

        public static Brush GetDisabledForeground(UIElement element)
        {
            return (Brush)element.GetValue(DisabledForegroundProperty);
        }
    }
}
