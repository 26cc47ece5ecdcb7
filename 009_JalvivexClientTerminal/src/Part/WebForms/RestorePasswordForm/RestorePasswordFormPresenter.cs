/*
 * Presenter for the password restore web form. It adds nothing to the base presenter except the
 * localized "Restore password" title and a concrete RestorePasswordFormView.
 */
namespace Jalvivex.ClientTerminal.Part.WebForms.RestorePasswordForm
{
    using Jalvivex.ClientTerminal.Framework.Hotkeys;
    using Jalvivex.ClientTerminal.Framework.Manager.Views;
    using System.Collections.Generic;
    using Framework;

    public class RestorePasswordFormPresenter : BaseWebFormPresenter
    {
        public RestorePasswordFormPresenter(RestorePasswordFormView view, Dictionary<string, object> parameters,
            IHotkeyManager hotkeyManager, ICloseMinimizeManager closeMinimizeManager)
            : base(view, parameters, hotkeyManager, closeMinimizeManager, Strings.T("Restore password"))
        {
        }
    }
}
