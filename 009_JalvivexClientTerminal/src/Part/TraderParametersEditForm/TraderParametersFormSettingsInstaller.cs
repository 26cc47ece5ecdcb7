/*
 * Supplies hard-coded default settings for this form: for any persist id, it wraps a new backend
 * that carries that id and a default window position.
 */
namespace Jalvivex.ClientTerminal.Part.TraderParametersEditForm
{
    using Jalvivex.ClientTerminal.Framework.Settings;
    using Jalvivex.ClientTerminal.Framework.Settings.Library;
    using System;

    public class TraderParametersFormSettingsInstaller : ISettingsInstaller
    {
        public ISettings GetHardcodedDefaults(string persistId, Type windowType)
        {
            // The category id and any other persist id both yield a wrapped backend with the given
            // id and a default window position.
            if (persistId == TraderParametersEditFormPresenter.TraderParametersEditCategoryId)
            {
                return
                    SettingsWrapper.WrapBackend(new TraderParametersEditFormSettingsBackend()
                    {
                        PersistId = persistId,
                        WindowSettings = WindowPositionSettingsExtensions.CreateDefault()
                    });
            }

            return
                SettingsWrapper.WrapBackend(new TraderParametersEditFormSettingsBackend()
                {
                    PersistId = persistId,
                    WindowSettings = WindowPositionSettingsExtensions.CreateDefault()
                });
        }
    }
}
