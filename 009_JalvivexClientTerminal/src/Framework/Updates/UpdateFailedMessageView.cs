/*
 * Message view for failed updates, with all behavior inherited from its base.
 */
namespace Jalvivex.ClientTerminal.Framework.Updates
{
    using Jalvivex.ClientTerminal.Part.WpfMessageBoxForm;

    internal class UpdateFailedMessageView : WpfMessageBoxMessageViewBase
    {
    }
}
