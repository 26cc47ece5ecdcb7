/*
 * Extension methods that let callers apply or read settings directly on an ISettingsAware object
 * by forwarding to its SettingsApplier; the generic overloads keep the TSettings type so no cast
 * is needed.
 */
namespace Jalvivex.ClientTerminal.Framework.Settings.Applier
{
	public static class ApplierExtensions
	{
		public static void ApplySettings(this ISettingsAware aware, ISettings settings)
		{
			aware.SettingsApplier.ApplySettings(settings);
		}

		public static void ApplySettings<TSettings>(this ISettingsAware<TSettings> aware, TSettings settings)
			where TSettings : ISettings
		{
			aware.SettingsApplier.ApplySettings(settings);
		}

		public static ISettings GetSettings(this ISettingsAware aware)
		{
			return aware.SettingsApplier.Settings;
		}

		public static TSettings GetSettings<TSettings>(this ISettingsAware<TSettings> aware)
			where TSettings : ISettings
		{
			return aware.SettingsApplier.Settings;
		}
	}
}
