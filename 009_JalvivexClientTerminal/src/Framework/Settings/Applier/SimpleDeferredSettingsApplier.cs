/*
 * Deferred applier whose inner applier only calls the change handler, with no property-change or
 * removal tracking.
 */
namespace Jalvivex.ClientTerminal.Framework.Settings.Applier
{
	public class SimpleDeferredSettingsApplier<TSettings> : DeferredSettingsApplier<TSettings>
		where TSettings : class, ISettings
	{
		public SimpleDeferredSettingsApplier(SettingsChangeHandler<TSettings> changeHandler)
			: base(new SimpleSettingsApplier<TSettings>(changeHandler))
		{
		}
	}
}
