/*
 * Presenter for the withdraw web form, which WebFormsManager activates without a dialog. It only
 * supplies the concrete view and the localized "Withdraw" title to the base presenter.
 */
namespace Jalvivex.ClientTerminal.Part.WebForms.WithdrawForm
{
    using Jalvivex.ClientTerminal.Framework.Hotkeys;
    using Jalvivex.ClientTerminal.Framework.Manager.Views;
    using System.Collections.Generic;
    using Framework;

    public class WithdrawFormPresenter: BaseWebFormPresenter
    {
        public WithdrawFormPresenter(WithdrawFormView view, Dictionary<string, object> parameters,
            IHotkeyManager hotkeyManager, ICloseMinimizeManager closeMinimizeManager)
            : base(view, parameters, hotkeyManager, closeMinimizeManager, Strings.T("Withdraw"))
        {
        }
    }
}
