/*
 * Presenter for the registration web form. It listens to the view's UserRegistered event and keeps
 * the reported login in NewLogin, which stays null unless the page reports a registration. Its
 * title comes from the localized "Registration" string.
 */
namespace Jalvivex.ClientTerminal.Part.WebForms.RegistrationForm
{
    using Jalvivex.ClientTerminal.Framework.Hotkeys;
    using Jalvivex.ClientTerminal.Framework.Manager.Views;
    using System.Collections.Generic;
    using Framework;

    /// <summary>
    /// Presenter for web based registration form
    /// </summary>
    public sealed class RegistrationFormPresenter : BaseWebFormPresenter
    {
        public RegistrationFormPresenter(IRegistrationFormView view, Dictionary<string, object> parameters,
            IHotkeyManager hotkeyManager, ICloseMinimizeManager closeMinimizeManager)
            : base(view, parameters, hotkeyManager, closeMinimizeManager, Strings.T("Registration"))
        {
            view.UserRegistered += this.OnViewUserRegistered;
        }

        private void OnViewUserRegistered(object sender, UserRegisteredEventArgs e)
        {
            this.NewLogin = e.NewLogin;
        }

        /// <summary>
        /// Read by the caller after the dialog closes.
        /// </summary>
        public string NewLogin { get; set; }
    }
}
