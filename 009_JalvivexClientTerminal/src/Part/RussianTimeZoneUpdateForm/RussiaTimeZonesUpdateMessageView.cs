/*
 * Message view for the Russian time zone update form; all behaviour comes from its base.
 */
namespace Jalvivex.ClientTerminal.Part.RussianTimeZoneUpdateForm
{
    internal class RussiaTimeZonesUpdateMessageView : Jalvivex.ClientTerminal.Part.WpfMessageBoxForm.WpfMessageBoxMessageViewBase
    {
        public RussiaTimeZonesUpdateMessageView()
        {
        }
    }
}
