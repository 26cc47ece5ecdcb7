/*
 * Two attached properties storing a description string and a FontFamily on any UIElement, both
 * defaulting to null and with no change callbacks.
 */
using System.Windows;
using System.Windows.Media;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Themes.CommonControls
{
    public static class NumericUpDownUtil
    {
        /// <summary>
        /// UIPropertyMetadata here and PropertyMetadata for the font family behave the same while
        /// only a null default is given.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.RegisterAttached("Description", typeof(string), typeof(NumericUpDownUtil), new UIPropertyMetadata(null));

        public static void SetDescription(UIElement element, string value)
        {
            element.SetValue(DescriptionProperty, value);
        }

        public static string GetDescription(UIElement element)
        {
            return (string)element.GetValue(DescriptionProperty);
        }

        public static readonly DependencyProperty DescriptionFontFamilyProperty = DependencyProperty.RegisterAttached("DescriptionFontFamily", typeof(FontFamily), typeof(NumericUpDownUtil), new PropertyMetadata(null));

        public static void SetDescriptionFontFamily(UIElement element, FontFamily value)
        {
            element.SetValue(DescriptionFontFamilyProperty, value);
        }

        /// <summary>
        /// The getter returns null until a font family is set, so readers need their own fallback.
        /// </summary>
        public static FontFamily GetDescriptionFontFamily(UIElement element)
        {
            return (FontFamily)element.GetValue(DescriptionFontFamilyProperty);
        }
    }
}
