/*
 * Wraps another applier and holds back settings until StartForwarding is called; before that only
 * the latest value is kept, and afterwards every call passes straight through.
 */
namespace Jalvivex.ClientTerminal.Framework.Settings.Applier
{
	public abstract class DeferredSettingsApplier<TSettings> : ISettingsApplier<TSettings>
		where TSettings : class, ISettings
	{
		private readonly ISettingsApplier<TSettings> applier;

		private bool allowForwarding;
		private TSettings delayedSettings;

		protected DeferredSettingsApplier(ISettingsApplier<TSettings> applier)
		{
			this.applier = applier;
		}

		ISettings ISettingsApplier.Settings => Settings;

		/// <summary>
		/// Pending settings win over the inner applier's current ones.
		/// </summary>
		public TSettings Settings => delayedSettings ?? applier.Settings;

		public void ApplySettings(ISettings settings)
		{
			ApplySettings((TSettings)settings);
		}

		public void ApplySettings(TSettings settings)
		{
			if (allowForwarding)
			{
				applier.ApplySettings(settings);
			}
			else
			{
				// Each call replaces the pending value, so applying A then B before forwarding
				// hands only B to the inner applier.
				delayedSettings = settings;
			}
		}

		public void StartForwarding()
		{
			if (allowForwarding)
			{
				return;
			}

			allowForwarding = true;

			if (delayedSettings != null)
			{
				applier.ApplySettings(delayedSettings);
				delayedSettings = null;
			}
		}
	}
}
