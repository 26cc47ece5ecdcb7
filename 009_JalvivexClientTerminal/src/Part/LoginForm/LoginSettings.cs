/*
 * Keeps the login settings in two layers. LoginSettingsBackend holds the stored values, each with
 * a HasValue flag. LoginSettings reads a stored value when its flag is set; otherwise it asks a
 * parent ILoginSettingsFrontend, and with no parent it uses a built-in default.
 * LoginSettingsInstaller supplies a fresh backend for each persist id, so every value starts unset
 * and resolves through that chain.
 */
namespace Jalvivex.ClientTerminal.Part.LoginForm
{
	using System;
	using Castle.Core;
	using Jalvivex.ClientTerminal.Framework.Settings;
	using Jalvivex.Common.Utils;
	using Jalvivex.ClientTerminal.Service;
	
	public class LoginSettingsInstaller : ISettingsInstaller
	{
		public ISettings GetHardcodedDefaults(string persistId, Type windowType)
		{
			// A null persist id gives null instead of a settings object.
			if (persistId == null)
			{
				return null;
			}
	
			// No HasValue flag is set on a new backend, so the frontend getters fall back past its
			// field values.
			var backend = new LoginSettingsBackend() { PersistId = persistId };
	
			return SettingsWrapper.WrapBackend(
				backend);
		}
	}
	
	[Interceptor(typeof(Jalvivex.Config.Reader.Impl.Inpc.InpcRollbackInterceptor))]
	public abstract class LoginSettings : AbstractSettings, ILoginSettingsFrontend
	{
		private readonly LoginSettingsBackend backend;
		
		private ILoginSettingsFrontend parent;
	
		public LoginSettings(LoginSettingsBackend backend)
			: base(backend)
		{
			this.backend = backend;
		}
	
		public override ISettings Parent
		{
			get { return base.Parent; }
			set
			{
				// A null value also fails this check and throws, so a parent can be replaced but
				// not removed.
				if (!(value is ILoginSettingsFrontend))
				{
					throw new InvalidOperationException("Parent for " + this.GetType().Name + " must implement " + "ILoginSettingsFrontend" + " interface.");
				}
				
				base.Parent = value;
				this.parent = value as ILoginSettingsFrontend;
			}
		}
	
		public virtual string LastLogin
		{
			// Resolution order is stored value, then parent, then default; with no stored value
			// and no parent, LastLogin gives "" and Port gives "34000".
			get
			{
				if (this.backend.LastLoginHasValue)
				{
					return this.backend.LastLogin;
				}
				if (this.parent != null)
				{
					return this.parent.LastLogin;
				}
				return "";
			}
			set
			{
				// The value and its flag are set together, so even an assigned "" or null
				// overrides the parent from then on.
				this.backend.LastLogin = value;
				this.backend.LastLoginHasValue = true;
			}
		}
	
		public virtual string Host
		{
			get
			{
				if (this.backend.HostHasValue)
				{
					return this.backend.Host;
				}
				if (this.parent != null)
				{
					return this.parent.Host;
				}
				// With no stored value and no parent, this falls back to
				// ServerManagerUrls.InitialWebRoot, which is also the backend field's initial
				// value.
				return ServerManagerUrls.InitialWebRoot;
			}
			set
			{
				this.backend.Host = value;
				this.backend.HostHasValue = true;
			}
		}
	
		public virtual string Port
		{
			get
			{
				if (this.backend.PortHasValue)
				{
					return this.backend.Port;
				}
				if (this.parent != null)
				{
					return this.parent.Port;
				}
				return "34000";
			}
			set
			{
				this.backend.Port = value;
				this.backend.PortHasValue = true;
			}
		}
	
		public virtual bool Simulation
		{
			get
			{
				if (this.backend.SimulationHasValue)
				{
					return this.backend.Simulation;
				}
				if (this.parent != null)
				{
					return this.parent.Simulation;
				}
				return false;
			}
			set
			{
				this.backend.Simulation = value;
				this.backend.SimulationHasValue = true;
			}
		}
	}
	
	[FrontendSettingsType(typeof(LoginSettings))]
	public class LoginSettingsBackend : AbstractSettingsBackend, ILoginSettingsBackend
	{
		/// <summary>
		/// These field values mirror the frontend fallbacks. The frontend reads them only after the
		/// matching HasValue flag is set to true.
		/// </summary>
		protected string lastLogin = "";
	
		protected string host = ServerManagerUrls.InitialWebRoot;
	
		protected string port = "34000";
	
		protected bool simulation;
	
		public string LastLogin
		{
			get { return this.lastLogin; }
			set { this.lastLogin = value; }
		}
	
		public bool LastLoginHasValue { get; set; }
	
		public string Host
		{
			get { return this.host; }
			set { this.host = value; }
		}
	
		public bool HostHasValue { get; set; }
	
		public string Port
		{
			get { return this.port; }
			set { this.port = value; }
		}
	
		public bool PortHasValue { get; set; }
	
		public bool Simulation
		{
			get { return this.simulation; }
			set { this.simulation = value; }
		}
	
		public bool SimulationHasValue { get; set; }
	}
}
