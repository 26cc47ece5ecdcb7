/*
 * Drives the login presenter inside DesktopContext and returns the calls it made as strings for
 * the xUnit facts to compare. The control-view fake records ShowErrors and returns itself from
 * GetLoginControlView. The form-view proxy shares that same interceptor. The presenter is built by
 * reflection with fakes for authentication, server selection and current user, a
 * property-notifying LoginModel, and the hard-coded login settings. The settings are applied
 * before any value is typed.
 */
using System;
using System.Collections.Generic;
using Castle.DynamicProxy;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.LoginControl;
using Jalvivex.ClientTerminal.Part.LoginForm;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using static Terminal.Tests.Positions.AlertsServiceTests;
using Xunit;

namespace Terminal.Tests.Shell
{
    public class StartTests
    {
        /// <summary>
        /// A first start: nothing remembered, the login dialog's fields (bound to the model) typed, a wrong password
        /// refused with its error and nothing remembered, then the right one signed in and the typed values remembered.
        /// </summary>
        [Fact]
        public void TheLoginSignsInWithTheTypedValuesAndRemembersThemOnlyOnSuccess()
        {
            // Traced: the wrong password reaches the server and authorization, its error is shown,
            // and the remembered values stay at the hard-coded defaults. The right password is
            // signed in, and the typed login, host, port and simulation flag are remembered.
            Assert.Equal(new[]
            {
                "server localhost:5001", "authorize trader wrong Simulation", "error Access denied. Invalid credentials", "Error remembered  127.0.0.1 34000 False",
                "server localhost:5001", "authorize trader secret Simulation", "Succeded remembered trader localhost 5001 True"
            }, (string[])DesktopContext.Run(typeof(StartTests), nameof(SignIn)));
        }

        public static string[] SignIn()
        {
            var calls = new List<string>();
            // Declared before the fake so the lambda can return the proxy itself.
            ILoginControlView control = null;
            control = Fake<ILoginControlView>(i =>
            {
                if (i.Method.Name == "ShowErrors")
                    calls.Add("error " + i.Arguments[0]);
                return i.Method.Name == "GetLoginControlView" ? control : null;
            });
            // the presenter and its window view are named here without the Windows Forms types they stand on
            var view = new ProxyGenerator().CreateInterfaceProxyWithoutTarget(typeof(ILoginFormView), ((IProxyTargetAccessor)control).GetInterceptors());
            // A LoginModel proxy from the auto-notify creator, so that property changes are raised
            // for the bound fields.
            var model = AutoNotifyPropertyChangedProxyCreator.Instance.Create<LoginModel>();
            // Activator.CreateInstance picks the constructor that matches these argument types.
            // The authentication fake logs login, password and mode, and accepts only the second
            // password tried.
            var presenter = Activator.CreateInstance(typeof(LoginPresenter), view,
                Fake<IAuthenticationService>(i =>
                {
                    calls.Add("authorize " + i.Arguments[0] + " " + i.Arguments[1] + " " + i.Arguments[2]);
                    return (string)i.Arguments[1] == "secret" ? AuthenticationResult.Success : AuthenticationResult.AccessDenied;
                }),
                Fake<IServersMultiplexor>(i => { calls.Add("server " + i.Arguments[0] + ":" + i.Arguments[1]); return null; }),
                Fake<ICurrentUserService>(i => "Trader"), model, Fake<IHotkeyManager>(), null);
            var settings = ((ISettingsAware<LoginSettings>)presenter).SettingsApplier;
            // Applying the hard-coded defaults first gives the remembered values a known starting
            // point.
            settings.ApplySettings((LoginSettings)new LoginSettingsInstaller().GetHardcodedDefaults(LoginSettingsStorage.PersistId, typeof(LoginPresenter)));
            model.UserName = "trader";
            model.ServerName = "localhost";
            model.ServerPort = "5001";
            model.IsSimulationMode = true;

            // Wrong first, then right, so the first check cannot see anything remembered from a
            // success.
            foreach (var password in new[] { "wrong", "secret" })
            {
                var result = ((ILoginObserver)presenter).ValidateData(password, true);
                // Read after each attempt, to show what was remembered at that point.
                var remembered = settings.Settings;
                calls.Add(result + " remembered " + remembered.LastLogin + " " + remembered.Host + " " + remembered.Port + " " + remembered.Simulation);
            }
            return calls.ToArray();
        }

        /// <summary>
        /// A port typed with a letter in it is refused with an error before any server is asked.
        /// </summary>
        [Fact]
        public void ANonNumericPortIsRefusedWithAnError()
        {
            // No server line is expected, so the port must be refused before the servers
            // multiplexor is called.
            Assert.Equal(new[] { "error Invalid port", "Error" }, (string[])DesktopContext.Run(typeof(StartTests), nameof(SignInWithALetterInThePort)));
        }

        public static string[] SignInWithALetterInThePort()
        {
            var calls = new List<string>();
            ILoginControlView control = null;
            control = Fake<ILoginControlView>(i =>
            {
                if (i.Method.Name == "ShowErrors")
                    calls.Add("error " + i.Arguments[0]);
                return i.Method.Name == "GetLoginControlView" ? control : null;
            });
            var view = new ProxyGenerator().CreateInterfaceProxyWithoutTarget(typeof(ILoginFormView), ((IProxyTargetAccessor)control).GetInterceptors());
            var model = AutoNotifyPropertyChangedProxyCreator.Instance.Create<LoginModel>();
            // The authentication fake has no answer set, since the port check must stop before it
            // is reached.
            var presenter = Activator.CreateInstance(typeof(LoginPresenter), view, Fake<IAuthenticationService>(),
                Fake<IServersMultiplexor>(i => { calls.Add("server " + i.Arguments[0] + ":" + i.Arguments[1]); return null; }),
                Fake<ICurrentUserService>(i => "Trader"), model, Fake<IHotkeyManager>(), null);
            ((ISettingsAware<LoginSettings>)presenter).SettingsApplier.ApplySettings((LoginSettings)new LoginSettingsInstaller().GetHardcodedDefaults(LoginSettingsStorage.PersistId, typeof(LoginPresenter)));
            model.UserName = "trader";
            model.ServerName = "localhost";
            // A letter o stands in one digit's place.
            model.ServerPort = "50o1";

            // The result is added after any recorded error, which gives the order of the expected
            // array.
            calls.Add(((ILoginObserver)presenter).ValidateData("secret", true).ToString());
            return calls.ToArray();
        }
    }
}
