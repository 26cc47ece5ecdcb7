/*
 * Predefined button sets, built once when the class is first used, each listing its buttons in
 * display order with generic captions.
 */
using System.Linq;
using System.Windows.Forms;

namespace Jalvivex.ClientTerminal.Framework.Wpf
{
    public static class WpfMessageBoxButtonDescriptors
    {
        /// <summary>
        /// Argument order becomes array order, which is the order WpfMessageBox.Show indexes when
        /// it resolves the default button.
        /// </summary>
        private static WpfMessageBoxButtonDescriptor[] CreateGenericButtonDescriptors(params DialogResult[] dialogResults)
        {
            return dialogResults.Select(dr => new WpfMessageBoxButtonDescriptor(dr)).ToArray();
        }

        /// <summary>
        /// Captions are resolved here, during type initialization, and kept for the life of the
        /// process rather than looked up per box.
        /// </summary>
        public static readonly WpfMessageBoxButtonDescriptor[] OK = CreateGenericButtonDescriptors(DialogResult.OK);
        public static readonly WpfMessageBoxButtonDescriptor[] OKCancel = CreateGenericButtonDescriptors(DialogResult.OK, DialogResult.Cancel);
        /// <summary>
        /// No MessageBoxButtons value maps to this set, so it is reached only by direct use, for
        /// example through ShowEx.
        /// </summary>
        public static readonly WpfMessageBoxButtonDescriptor[] Cancel = CreateGenericButtonDescriptors(DialogResult.Cancel);
        public static readonly WpfMessageBoxButtonDescriptor[] AbortRetryIgnore = CreateGenericButtonDescriptors(DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore);
        public static readonly WpfMessageBoxButtonDescriptor[] YesNoCancel = CreateGenericButtonDescriptors(DialogResult.Yes, DialogResult.No, DialogResult.Cancel);
        public static readonly WpfMessageBoxButtonDescriptor[] YesNo = CreateGenericButtonDescriptors(DialogResult.Yes, DialogResult.No);
        public static readonly WpfMessageBoxButtonDescriptor[] RetryCancel = CreateGenericButtonDescriptors(DialogResult.Retry, DialogResult.Cancel);
    }
}
