/*
 * A concrete message view with no members, inheriting FocusableParent.
 */
using System.Windows;
using System.Windows.Forms;

namespace Jalvivex.ClientTerminal.Part.WpfMessageBoxForm
{
    public class WpfMessageBoxMessageView : WpfMessageBoxMessageViewBase
    {        
    }
}
