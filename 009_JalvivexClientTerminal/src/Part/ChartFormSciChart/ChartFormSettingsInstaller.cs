/*
 * Builds hardcoded default settings. For the chart category id and for any other persist id, it
 * creates a backend with that persist id and a default window position, then wraps it through
 * WrapBackend.
 */
namespace Jalvivex.ClientTerminal.Part.ChartFormSciChart
{
    using Framework.Settings;

    using Framework.Settings.Library;

    public class ChartFormSettingsInstaller : ISettingsInstaller
    {
        public ISettings GetHardcodedDefaults(string persistId, System.Type windowType)
        {
            if (persistId == ChartFormPresenter.ChartCategoryId)
            {
                return new ChartFormSettingsBackend
                {
                    PersistId = persistId,
                    WindowSettings = WindowPositionSettingsExtensions.CreateDefault()
                }.WrapBackend();
            }

            return new ChartFormSettingsBackend
            {
                PersistId = persistId,
                WindowSettings = WindowPositionSettingsExtensions.CreateDefault()
            }.WrapBackend();
        }
    }
}
