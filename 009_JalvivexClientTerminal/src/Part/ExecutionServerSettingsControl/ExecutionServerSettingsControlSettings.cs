/*
 * Holds the settings for the control as a pair. The backend is empty and is tagged with its
 * frontend type. The abstract frontend is built over that backend and is made concrete by a proxy
 * that uses InpcRollbackInterceptor. The frontend accepts only parents that implement its own
 * frontend interface.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsControl
{
	[FrontendSettingsType(typeof(ExecutionServerSettingsControlSettings))]
	public class ExecutionServerSettingsControlSettingsBackend : AbstractSettingsBackend,
		IExecutionServerSettingsControlSettingsBackend
	{
	}

	[Interceptor(typeof(InpcRollbackInterceptor))]
	public abstract class ExecutionServerSettingsControlSettings : AbstractSettings, IExecutionServerSettingsControlSettingsFrontend
	{
		private readonly ExecutionServerSettingsControlSettingsBackend backend;
		private IExecutionServerSettingsControlSettingsFrontend parent;

		public ExecutionServerSettingsControlSettings(ExecutionServerSettingsControlSettingsBackend backend)
			: base(backend)
		{
			this.backend = backend;
		}

		public override ISettings Parent
		{
			get { return base.Parent; }
			set
			{
				// A null value also fails this check, so a parent can't be cleared. A rejected
				// value leaves both base.Parent and the typed copy unchanged.
				if (!(value is IExecutionServerSettingsControlSettingsFrontend))
				{
					throw new System.InvalidOperationException("Parent for " + this.GetType().Name +
					                                           " must implement IExecutionServerSettingsControlSettingsFrontend interface.");
				}

				base.Parent = value;
				parent = value as IExecutionServerSettingsControlSettingsFrontend;
			}
		}
	}
}
