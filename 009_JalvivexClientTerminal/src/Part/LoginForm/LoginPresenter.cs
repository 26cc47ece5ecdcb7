/*
 * Runs the login window. Settings values flow into a shared LoginModel, and the control view
 * displays that model. On submit, ValidateData checks the port, points the server multiplexor at
 * the auth server, authorizes, and then asks the current user service which login the server
 * recorded. Only when every check passes are the user, port, host and simulation flag written back
 * to settings and the encrypted password stored. The settings applier links settings changes to
 * the model and is disposed when the view is destroyed.
 */
namespace Jalvivex.ClientTerminal.Part.LoginForm
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using Castle.Core;
	using NLog;
	using Jalvivex.ClientApi.Auth;
	using Jalvivex.ClientTerminal.Framework;
	using Jalvivex.ClientTerminal.Framework.Hotkeys;
	using Jalvivex.ClientTerminal.Framework.Manager;
	using Jalvivex.ClientTerminal.Framework.Manager.Views.Sticky;
	using Jalvivex.ClientTerminal.Framework.Program.Restart;
	using Jalvivex.ClientTerminal.Framework.Settings;
	using Jalvivex.ClientTerminal.Framework.Settings.Applier;
	using Jalvivex.ClientTerminal.Part.LoginControl;
	using Jalvivex.ClientTerminal.Part.WebForms;
	using Jalvivex.ClientTerminal.Service;
	using Jalvivex.Common.Transport.Tcp.Messages.Data;
	using Jalvivex.Common.Utils;
	using Strings = Jalvivex.ClientTerminal.Framework.Strings;
	
	[DisableGridSnap]
	[SettingsInstallerType(typeof(LoginSettingsInstaller))]
	public class LoginPresenter : ManagedPresenterBase, ILoginObserver, ILoginController, ISettingsAwareWindow<LoginSettings>
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
	
		private readonly ExtendedSettingsApplier<LoginSettings> settingsApplier;
	
		private readonly ILoginControlView controlView;
	
		private readonly IAuthenticationService service;
	
		private readonly IServersMultiplexor serversMultiplexor;
	
		private readonly ICurrentUserService currentUserService;
	
		private readonly LoginModel model;
	
		private string overriddenServerName;
	
		public LoginPresenter(
			ILoginFormView formView,
			IAuthenticationService service,
			IServersMultiplexor serversMultiplexor,
			ICurrentUserService currentUserService,
			LoginModel model,
			IHotkeyManager hotkeyManager,
			WebFormsManager webFormsManager)
			: base(formView, null, hotkeyManager)
		{
			this.service = service;
			this.serversMultiplexor = serversMultiplexor;
			this.currentUserService = currentUserService;
			this.model = model;
	
			// The applier calls ApplySettings with a whole new settings object and
			// OnSettingsPropertyChanged with a single property name.
			this.settingsApplier = new ExtendedSettingsApplier<LoginSettings>(
				this.ApplySettings,
				this.OnSettingsPropertyChanged);
	
			this.controlView = formView.GetLoginControlView();
			this.controlView.Attach(this, webFormsManager);
			// The view gets the same model instance the settings are copied into, so settings
			// changes show in the form.
			this.controlView.Model = model;
		}
	
		#region Implemented abstract methods
	
		private void ApplySettings(LoginSettings oldSettings, LoginSettings newSettings)
		{
			this.model.UserName = newSettings.LastLogin;
			this.model.ServerName = newSettings.Host;
			this.model.ServerPort = newSettings.Port;
			this.model.IsSimulationMode = newSettings.Simulation;
		}
	
		/// <summary>
		/// Each case copies a value only when it differs from the model, and property names not
		/// listed here are ignored.
		/// </summary>
		private void OnSettingsPropertyChanged(LoginSettings settings, string propertyName)
		{
			switch (propertyName)
			{
				case "LastLogin":
					if (this.model.UserName != settings.LastLogin)
					{
						this.model.UserName = settings.LastLogin;
					}
	
					break;
				case "Host":
					if (this.model.ServerName != settings.Host)
					{
						this.model.ServerName = settings.Host;
					}
	
					break;
				case "Port":
					if (this.model.ServerPort != settings.Port)
					{
						this.model.ServerPort = settings.Port;
					}
	
					break;
				case "Simulation":
					if (this.model.IsSimulationMode != settings.Simulation)
					{
						this.model.IsSimulationMode = settings.Simulation;
					}
					break;
			}
		}
	
		#endregion
	
		#region Irregular method Handle*
		protected override void HandleViewDestroyed()
		{
			// The view is detached and the applier disposed before the base teardown, so the
			// applier is gone once the view is destroyed.
			this.controlView.Detach();
			this.settingsApplier.Dispose();
			
			base.HandleViewDestroyed();
		}
		#endregion
	
		#region Implemented interface ILoginObserver
		public bool ShowModal()
		{
			// Only DialogResult.OK counts as a login; any other result returns false.
			return this.ShowDialog() == DialogResult.OK;
		}
	
		public LoginResult ValidateData(string password, bool needAuth)
		{
			// With needAuth false nothing is checked or saved, and success is returned at once.
			if (!needAuth)
			{
				return LoginResult.Succeded;
			}
	
			// ServerPort is a string; a non-numeric value shows an error and returns
			// LoginResult.Error.
			int portParsed;
			// For example, "34000" parses to 34000, while "34a" fails here before any server is
			// contacted.
			if (!int.TryParse(model.ServerPort, out portParsed))
			{
				this.controlView.ShowErrors(Strings.T("Invalid port"));
				return LoginResult.Error;
			}
			
			// first, set correct servers
			var errorDescription = this.serversMultiplexor.SetAuthenticationServer(this.model.ServerName, portParsed);
			if (errorDescription != null)
			{
				this.controlView.ShowErrors(Strings.TMessage(errorDescription));
				return LoginResult.Error;
			}
			
			// TwoSteps and Error results are returned as they are, so the login check and the
			// settings save are skipped.
			var authorizeResult = this.Authorize(password);
			if (authorizeResult != LoginResult.Succeded)
			{
				return authorizeResult;
			}
			
			string loginOnAuthServer;
			try
			{
				// This waits up to 20 seconds; the InvalidOperationException caught below is
				// reported the same way as no auth response.
				loginOnAuthServer = this.currentUserService.FindLoginSync(TimeSpan.FromSeconds(20));
			}
			catch (InvalidOperationException)
			{
				var errorText = this.GetErrorDescription(AuthenticationResult.NoAuthResponseReceived);
				this.controlView.ShowErrors(errorText);
				return LoginResult.Error;
			}
	
			if (loginOnAuthServer == null)
			{
				logger.Error("Something went wrong - {0} does not even know that we tried to log in", "CurrentUserService");
				var errorText = this.GetErrorDescription(AuthenticationResult.NoAuthResponseReceived);
				this.controlView.ShowErrors(errorText);
				return LoginResult.Error;
			}
	
			// Case is ignored, so "ABC" from the server matches "abc" as entered; a mismatch is
			// also shown as no auth response.
			if (loginOnAuthServer.ToLower() != this.model.UserName.ToLower())
			{
				logger.Error("Server returned '{0}' but we requested '{1}'", loginOnAuthServer, this.model.UserName);
				var errorText = this.GetErrorDescription(AuthenticationResult.NoAuthResponseReceived);
				this.controlView.ShowErrors(errorText);
				return LoginResult.Error;
			}
	
			this.settingsApplier.Settings.LastLogin = this.model.UserName;
			this.settingsApplier.Settings.Port = this.model.ServerPort;
			// client can override server address by manager - it should not be remembered
			if(null == this.overriddenServerName)
				this.settingsApplier.Settings.Host = this.model.ServerName;
				
			this.settingsApplier.Settings.Simulation = this.model.IsSimulationMode;
	
			// This is reached only after every check has passed, so only a password the server
			// accepted is stored.
			PasswordCommandLineParameter.EncryptedPassword = CryptoHelper.Encrypt(password);
	
			return LoginResult.Succeded;
		}
	
		public void SetServerOverride(string server)
		{
			// The override marker is not cleared anywhere in this class, so once set it lasts for
			// the presenter's lifetime.
			model.ServerName = overriddenServerName = server;
		}
		#endregion
	
		private LoginResult Authorize(string password)
		{
			// The model's simulation flag selects TradingMode.Simulation, otherwise RealMoney.
			var authResult = this.service.Authorize(
				this.model.UserName,
				password,
				this.model.IsSimulationMode ? TradingMode.Simulation : TradingMode.RealMoney,
				this.model.Code);
	
			if (authResult == AuthenticationResult.TwoStepsAuth)
			{
				// Passing null clears any error already shown before the two-step result is
				// returned.
				this.controlView.ShowErrors(null);
				return LoginResult.TwoSteps;
			}
	
			if (authResult != AuthenticationResult.Success)
			{
				var errorText = this.GetErrorDescription(authResult);
				this.controlView.ShowErrors(errorText);
	
				return LoginResult.Error;
			}
	
			return LoginResult.Succeded;
		}
	
		/// <summary>
		/// Success and TwoStepsAuth map to null. An unlisted result throws
		/// ArgumentOutOfRangeException, which ValidateData and Authorize do not catch.
		/// </summary>
		private string GetErrorDescription(AuthenticationResult result)
		{
			switch (result)
			{
				case AuthenticationResult.Success:
				case AuthenticationResult.TwoStepsAuth:
					return null;
				case AuthenticationResult.AccessDenied:
					return Strings.T("Access denied. Invalid credentials");
				case AuthenticationResult.CannotConnectAuthServer:
				case AuthenticationResult.NoAuthResponseReceived:
					return Strings.T("Cannot get authentication response from server");
				case AuthenticationResult.InvalidVersion:
					return Strings.T("This version is not allowed. Please update.");
				default:
					throw new ArgumentOutOfRangeException("result");
			}
		}
	
	#region Overrides of ManagedPresenterBase
	
		public override bool IsSame(Dictionary<string, object> parameters)
		{
			// A match is reported for every parameter set.
			return true;
		}
	
		public override object[] Additional
		{
			get
			{
				// The control view and model are handed out as the extra objects.
				return new object[] { this.controlView, this.model};
			}
		}
	
		public override string Caption
		{
			get
			{
				return "Login";
			}
		}
	
		public override string WindowType
		{
			get
			{
				return null;
			}
		}
	
		public override event EventHandler CaptionChanged;
	#endregion
	
	
	#region ISettingsAwareWindow<LoginSettings> implementation
		public string PersistId
		{
			// PersistId and CategoryId come from LoginSettingsStorage, and neither
			// CategoryChanged, PersistIdChanged nor CaptionChanged is raised in this class.
			get { return LoginSettingsStorage.PersistId; }
		}
	
		public string CategoryId
		{
			get { return LoginSettingsStorage.CategoryId; }
		}
	
		public event EventHandler<SettingsIdChangedEventArgs> CategoryChanged;
		
		public event EventHandler<SettingsIdChangedEventArgs> PersistIdChanged;
	
		ISettingsApplier ISettingsAware.SettingsApplier
		{
			get { return this.settingsApplier; }
		}
	
		public ISettingsApplier<LoginSettings> SettingsApplier
		{
			get { return this.settingsApplier; }
		}
	#endregion
	}
}
