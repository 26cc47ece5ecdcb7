/*
 * Main-window settings that keep IsCollapsed and ExpandedHeight in a backend object, each paired
 * with a HasValue flag. A getter returns the backend value once its flag is set. Otherwise it
 * falls back to the parent settings, or to the type default when there is no parent. Assigning a
 * value sets the flag, so from then on the parent is no longer read.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;
using Newtonsoft.Json;
using NLog;

namespace Jalvivex.ClientTerminal.Part.MainForm
{
	[Interceptor(typeof(InpcRollbackInterceptor))]
	public abstract class MainFormSettings : WindowPresenterSettings, IMainFormSettingsFrontend
	{
		private readonly MainFormSettingsBackend backend;

		private IMainFormSettingsFrontend parent;

		public MainFormSettings(MainFormSettingsBackend backend)
			: base(backend)
		{
			this.backend = backend;
		}

		public override ISettings Parent
		{
			get => base.Parent;
			set
			{
				// Null also fails the `is` test, so clearing the parent throws. The check runs
				// before base.Parent is changed, which keeps the base property and the typed field
				// in step.
				if (!(value is IMainFormSettingsFrontend))
				{
					throw new InvalidOperationException("Parent for " + GetType().Name + " must implement IMainFormSettingsFrontend interface.");
				}

				base.Parent = value;
				parent = value as IMainFormSettingsFrontend;
			}
		}

		#region IMainFormSettings Members

		public virtual bool IsCollapsed
		{
			get
			{
				if (backend.IsCollapsedHasValue)
				{
					return backend.IsCollapsed;
				}

				return parent != null ? parent.IsCollapsed : default;
			}
			set
			{
				backend.IsCollapsed = value;
				// Set even when the value equals the inherited one, so this level overrides the
				// parent from now on.
				backend.IsCollapsedHasValue = true;
			}
		}

		public virtual double ExpandedHeight
		{
			get
			{
				if (backend.ExpandedHeightHasValue)
				{
					return backend.ExpandedHeight;
				}

				if (parent != null)
				{
					return parent.ExpandedHeight;
				}

				return default;
			}
			set
			{
				backend.ExpandedHeight = value;
				backend.ExpandedHeightHasValue = true;
			}
		}

		#endregion IMainFormSettings Members
	}
}
