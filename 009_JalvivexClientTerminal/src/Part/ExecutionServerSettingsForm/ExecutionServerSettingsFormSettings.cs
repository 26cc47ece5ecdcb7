/*
 * Settings for the form. The backend adds a DisplaySettings backend for the embedded control
 * beside the window settings, and the frontend wraps it in a control settings proxy. Setting the
 * frontend's Parent also links its display settings to the parent's display settings, so both
 * levels follow one parent chain.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.ExecutionServerSettingsControl;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsForm
{
	[FrontendSettingsType(typeof (ExecutionServerSettingsFormSettings))]
	public class ExecutionServerSettingsFormSettingsBackend : WindowPresenterSettingsBackend,
		IExecutionServerSettingsFormSettingsBackend
	{
		/// <summary>
		/// Each backend starts with its own empty control settings backend, and the setter can
		/// replace it.
		/// </summary>
		protected IExecutionServerSettingsControlSettingsBackend displaySettings = new ExecutionServerSettingsControlSettingsBackend();

		public IExecutionServerSettingsControlSettingsBackend DisplaySettings
		{
			get { return displaySettings; }
			set { displaySettings = value; }
		}
	}

	[Interceptor(typeof (InpcRollbackInterceptor))]
	public abstract class ExecutionServerSettingsFormSettings : WindowPresenterSettings,
		IExecutionServerSettingsFormSettingsFrontend
	{
		private readonly ExecutionServerSettingsFormSettingsBackend backend;
		private IExecutionServerSettingsFormSettingsFrontend parent;

		public ExecutionServerSettingsFormSettings(ExecutionServerSettingsFormSettingsBackend backend) : base(backend)
		{
			this.backend = backend;

			// Only the concrete control backend type is wrapped. Any other type, or null, leaves
			// DisplaySettings null.
			var displaySettingsBackend = backend.DisplaySettings as ExecutionServerSettingsControlSettingsBackend;
			if (displaySettingsBackend != null)
			{
				this.displaySettings = InpcRollbackProxyCreator.Instance
					.Create<ExecutionServerSettingsControlSettings>(displaySettingsBackend);
				// The field is written directly rather than through the DisplaySettings setter, so
				// the change is announced here.
				this.NotifyPropertyChanged(() => DisplaySettings);
			}
		}

		public override ISettings Parent
		{
			get { return base.Parent; }
			set
			{
				if (!(value is IExecutionServerSettingsFormSettingsFrontend))
				{
					throw new System.InvalidOperationException("Parent for " + this.GetType().Name +
					                                           " must implement IExecutionServerSettingsFormSettingsFrontend interface.");
				}

				base.Parent = value;
				parent = value as IExecutionServerSettingsFormSettingsFrontend;
				// This runs after the type check, so parent is not null here. The child's parent
				// becomes whatever the parent's DisplaySettings holds.
				DisplaySettings.Parent = parent.DisplaySettings;
			}
		}

		private IExecutionServerSettingsControlSettingsFrontend displaySettings;

		public virtual IExecutionServerSettingsControlSettingsFrontend DisplaySettings
		{
			get { return displaySettings; }
			set { displaySettings = value; }
		}
	}
}
