/*
 * Deferred applier built on an ExtendedSettingsApplier, so settings held back until
 * StartForwarding also get property-change and removal callbacks once forwarded.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Settings.Applier
{
	public class ExtendedDeferredSettingsApplier<TSettings> : DeferredSettingsApplier<TSettings>, IDisposable
		where TSettings : class, ISettings
	{
		private readonly ExtendedSettingsApplier<TSettings> innerApplier;

		public ExtendedDeferredSettingsApplier(
			SettingsChangeHandler<TSettings> changeHandler,
			SettingsPropertyChangedHandler<TSettings> propertyChangedHandler,
			SettingsRemovalHandler<TSettings> removalHandler = null)
			: this(new ExtendedSettingsApplier<TSettings>(changeHandler, propertyChangedHandler, removalHandler))
		{
		}

		private ExtendedDeferredSettingsApplier(ExtendedSettingsApplier<TSettings> innerApplier) : base(innerApplier)
		{
			this.innerApplier = innerApplier;
		}

		public void Dispose()
		{
			// Only the inner applier is disposed; settings still pending and never forwarded get
			// no removal callback.
			innerApplier.Dispose();
		}
	}
}
