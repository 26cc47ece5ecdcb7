/*
 * Opens the account web forms. Registration and password restore build their URL from a host name,
 * the UI language and a registry user id, check with an HTTP request that it answers 200, and then
 * show the form modally. Withdraw and top-up take the host from the server manager and add the
 * current login. Form windows come from the window manager, which must receive the URL under the
 * "Url" key that BaseWebFormPresenter requires.
 */
namespace Jalvivex.ClientTerminal.Part.WebForms
{
    using Jalvivex.ClientApi.Auth;
    using Jalvivex.Common.Utils;
    using Jalvivex.ClientTerminal.Part.WebForms.RegistrationForm;
    using Jalvivex.ClientTerminal.Part.WebForms.RestorePasswordForm;
    using Jalvivex.ClientTerminal.Part.WebForms.WithdrawForm;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Net;
    using System.Windows.Forms;
    using NLog;
    using Jalvivex.ClientApi.SystemEnvironment;
    using Framework.Manager;

    public class WebFormsManager
    {
        #region Constants

        private const string RegisterUserFormUrl =
            "https://{0}/signup?demo=true&lang={1}&u={2}";

        private const string RestorePasswordFromUrl =
            "https://{0}/restore?lang={1}&u={2}";

        private const string WithdrawFromUrl =
            "https://{0}/bo/integration/withdraw?l={1}&lang={2}&u={3}";

        private const string TopUpFromUrl =
            "https://{0}/bo/topup?l={1}&lang={2}&u={3}";

        private const string UserId = "UserId";

        #endregion

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IWindowManager windowManager;
        private readonly IServersMultiplexor serversMultiplexor;
        private readonly ICurrentUserService currentUserService;

        public WebFormsManager(IWindowManager windowManager,
            IServersMultiplexor serversMultiplexor, ICurrentUserService currentUserService)
        {
            this.windowManager = windowManager;
            this.serversMultiplexor = serversMultiplexor;
            this.currentUserService = currentUserService;
        }

        /// <summary>
        /// Any failure of the request, or any status other than OK, ends in a
        /// WebFormInaccessibleException that wraps the URL; a response carried by a WebException is
        /// disposed first. Each check gets a fresh cookie container, so no cookies carry over
        /// between checks.
        /// </summary>
        private void CheckUrl(string url)
        {
            HttpWebResponse response;
            try
            {
                logger.Debug("Checking {0}", url);
                var request = (HttpWebRequest) WebRequest.Create(url);
                request.CookieContainer = new CookieContainer();
                response = (HttpWebResponse) request.GetResponse();
            }
            catch (Exception ex)
            {
                logger.Warn(ex, "Got exception while checking {0}", url);
                (ex as WebException)?.Response?.Dispose();
                throw new WebFormInaccessibleException(url, ex);
            }

            using (response)
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    logger.Warn("Got HTTP {0} ({1} : {2}) while checking {3}", (int) response.StatusCode,
                        response.StatusCode, response.StatusDescription, url);
                    throw new WebFormInaccessibleException(url);
                }
            }
        }

        public string RegisterUser(IWin32Window parent, string hostName)
        {
            string url = this.GenerateUrl(RegisterUserFormUrl, hostName);
            RegistrationFormPresenter presenter =
                this.windowManager.Get<RegistrationFormPresenter>(
                    new Dictionary<string, object>
                    {
                        {"Url", url}
                    });
            // Blocks until the window closes. NewLogin is null unless the page called Completed.
            presenter.ShowDialog(parent);
            return presenter.NewLogin;
        }

        public void RestorePassword(IWin32Window parent, string hostName)
        {
            string url = this.GenerateUrl(RestorePasswordFromUrl, hostName);
            RestorePasswordFormPresenter presenter = this.windowManager.Get<RestorePasswordFormPresenter>(
                new Dictionary<string, object>
                {
                    {"Url", url}
                });
            presenter.ShowDialog(parent);
        }

        public void Withdraw()
        {
            var url = this.GenerateUrlWithLogin(WithdrawFromUrl);
            WithdrawFormPresenter presenter =
                this.windowManager.Get<WithdrawFormPresenter>(
                    new Dictionary<string, object>()
                    {
                        { "Url", url }
                    });
            // Unlike the other two forms, the withdraw form is activated without blocking the
            // caller.
            presenter.ActivateView();
        }

        public void TopUp()
        {
            var url = this.GenerateUrlWithLogin(TopUpFromUrl);
            // The top-up URL is not checked and opens outside the application, through
            // Process.Start.
            Process.Start(url);
        }

        private string GetRegistryValueByName(string registryValueName)
        {
            // A missing value becomes an empty string, so the URL parameter is present but empty.
            return
                RegistryUtils.GetHklmStringOrDefault("SOFTWARE\\LorveFen\\Jalvivex", registryValueName, null)
                ?? string.Empty;
        }

        private string GenerateUrl(string urlTemplate, string hostName)
        {
            // Example: with a de-DE UI culture and no UserId in the registry, the sign-up URL's
            // query ends in lang=de&u=.
            var url = string.Format(urlTemplate, hostName, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName,
                this.GetRegistryValueByName(WebFormsManager.UserId),
                this.GetRegistryValueByName("Promo"));
            // The check runs before the form is created, so an unreachable page throws here and no
            // window is opened.
            this.CheckUrl(url);
            return url;
        }

        private string GenerateUrlWithLogin(string urlTemplate)
        {
            var hostName = this.serversMultiplexor.ServerManagerInfo.Address;
            var login = this.currentUserService.FindLoginSync();
            // The login is escaped for use as a query value; a null login formats as an empty
            // string.
            var loginEscaped = login == null ? null : Uri.EscapeDataString(login);
            // The argument order matches the templates: host, login as l, language, then user id
            // as u.
            return string.Format(urlTemplate, hostName, loginEscaped, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName,
                this.GetRegistryValueByName(WebFormsManager.UserId));
        }
    }
}
