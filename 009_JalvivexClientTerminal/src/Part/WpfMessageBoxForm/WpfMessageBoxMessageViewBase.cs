/*
 * Abstract base for message-box views that adds the FocusableParent dependency property,
 * defaulting to true; the CLR property only wraps GetValue and SetValue, so bindings and styles
 * use the same stored value.
 */
using System.Windows;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Part.WpfMessageBoxForm
{
    public abstract class WpfMessageBoxMessageViewBase : UserControl
    {
        public static readonly DependencyProperty FocusableParentProperty =
            DependencyProperty.Register("FocusableParent", typeof (bool), typeof (WpfMessageBoxMessageViewBase),
                                        new PropertyMetadata(true));

        public bool FocusableParent
        {
            get { return (bool) GetValue(FocusableParentProperty); }
            set { SetValue(FocusableParentProperty, value); }
        }
    }
}
