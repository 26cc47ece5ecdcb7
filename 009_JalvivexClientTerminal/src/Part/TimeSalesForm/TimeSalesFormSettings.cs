/*
 * Exposes a TimeSalesFormSettingsBackend as a frontend in which each value falls back in layers. A
 * value explicitly set on this backend wins, otherwise the parent frontend's value is used,
 * otherwise a hardcoded default. Setters write the backend and set the matching HasValue flag, so
 * an override is kept even when it equals the parent's value. Assigning Parent also links the
 * nested display settings to the parent's display settings, so they fall back the same way.
 */
using System;
using Castle.Core;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.TimeSalesControl;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Part.TimeSalesForm
{
	[Interceptor( typeof (InpcRollbackInterceptor) )]
	public abstract class TimeSalesFormSettings : LinkableWindowPresenterSettings, ITimeSalesFormSettingsFrontend
	{
		private readonly TimeSalesFormSettingsBackend backend;
		private ITimeSalesFormSettingsFrontend parent;

		private ITimeSalesControlSettingsFrontend displaySettings;

		public TimeSalesFormSettings(TimeSalesFormSettingsBackend backend)
			: base(backend)
		{
			this.backend = backend;

			// The display settings get their own rollback proxy only when the backend holds the
			// concrete TimeSalesControlSettingsBackend; otherwise displaySettings stays null.
			var casted = backend.DisplaySettings as TimeSalesControlSettingsBackend;
			if (casted != null)
			{
				this.displaySettings = InpcRollbackProxyCreator.Instance.Create<TimeSalesControlSettings>(casted);
				NotifyPropertyChanged(() => DisplaySettings);
			}
		}

		public override ISettings Parent
		{
			get { return base.Parent; }
			set
			{
				// A parent of another type throws before base.Parent changes, leaving the previous
				// parent in place.
				if (!(value is ITimeSalesFormSettingsFrontend))
					throw new InvalidOperationException("Parent for " + GetType().Name + " must implement ITimeSalesFormSettingsFrontend interface.");

				base.Parent = value;
				this.parent = value as ITimeSalesFormSettingsFrontend;
				// Expects DisplaySettings to be non-null on both sides, which holds when each
				// constructor found a concrete display backend.
				this.DisplaySettings.Parent = this.parent.DisplaySettings;
			}
		}

		#region ITimeSalesFormSettings

		public virtual LinkInfoWrapper LinkInfo
		{
			get
			{
				if (this.backend.LinkInfoHasValue)
					return this.backend.LinkInfo;
				if (this.parent != null)
					return this.parent.LinkInfo;
				return (LinkInfoWrapper)Framework.Linkage.Data.LinkInfo.Empty;
			}
			set
			{
				this.backend.LinkInfo = value;
				this.backend.LinkInfoHasValue = true;
			}
		}
		
		public virtual bool UseFilter
		{
			get
			{
				if (this.backend.UseFilterHasValue)
					return this.backend.UseFilter;
				if (this.parent != null)
					return this.parent.UseFilter;
				return false;
			}
			set
			{
				this.backend.UseFilter = value;
				this.backend.UseFilterHasValue = true;
			}
		}

		public virtual long SizeFilter
		{
			get
			{
				if (this.backend.SizeFilterHasValue)
					return this.backend.SizeFilter;
				if (this.parent != null)
					return this.parent.SizeFilter;
				// Example: with no override and no parent, SizeFilter reads 0 and UseFilter reads
				// false.
				return 0;
			}
			set
			{
				this.backend.SizeFilter = value;
				this.backend.SizeFilterHasValue = true;
			}
		}

		public virtual ITimeSalesControlSettingsFrontend DisplaySettings
		{
			get { return this.displaySettings; }
			set { this.displaySettings = value;  }
		}

		#endregion
	}
}
