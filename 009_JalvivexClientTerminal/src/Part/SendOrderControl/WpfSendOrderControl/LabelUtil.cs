using System.Windows;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Part.SendOrderControl.WpfSendOrderControl
{
    /// <summary>
    /// Sample for display on labels of UpDown position relative to UpDown
    /// </summary>
    public static class LabelUtil
    {
        /// <summary>
        /// When placed on a label, indicates which control the label is attached to.
        /// </summary>
        public static readonly DependencyProperty AttachedToProperty =
            DependencyProperty.RegisterAttached("AttachedTo",
                                                typeof(Control),
                                                typeof(LabelUtil),
                                                new PropertyMetadata(null));

        /// <summary>
        /// Records which control a label belongs to so that styles can position the label relative
        /// to that control.
        /// </summary>
        public static void SetAttachedTo(UIElement element, Control value)
        {
            element.SetValue(AttachedToProperty, value);
        }

        /// <summary>
        /// Returns null when the label was never attached.
        /// </summary>
        public static Control GetAttachedTo(UIElement element)
        {
            return (Control)element.GetValue(AttachedToProperty);
        }
    };
}
