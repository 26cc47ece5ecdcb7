/*
 * Immutable pairing of the result a button returns with the text it shows.
 */
using System.Windows.Forms;

namespace Jalvivex.ClientTerminal.Framework.Wpf
{
    public class WpfMessageBoxButtonDescriptor
    {
        public readonly string Caption;
        public readonly DialogResult DialogResult;

        public WpfMessageBoxButtonDescriptor(DialogResult dialogResult, string caption = null)
        {
            // A null caption falls back to the generic caption for the result, which throws for an
            // undefined DialogResult.
            Caption = caption ?? WpfMessageBox.GetGenericButtonCaption(dialogResult);
            DialogResult = dialogResult;
        }
    }
}
