/*
 * Supplies hard-coded default settings for a positions window as a wrapped backend that carries
 * the requested persistId and a default window position. The category-id branch and the general
 * branch build the same backend, so every persistId receives equivalent defaults.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using System;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.PositionsForm
{
    public class PositionsFormSettingsInstaller : ISettingsInstaller
    {
        public ISettings GetHardcodedDefaults(string persistId, Type windowType)
        {
            if (persistId == PositionsFormPresenter.PositionsCategoryId)
            {
                return SettingsWrapper.WrapBackend(new PositionsFormSettingsBackend
                {
                    PersistId = persistId,
                    WindowSettings = WindowPositionSettingsExtensions.CreateDefault()
                });
            }
            return SettingsWrapper.WrapBackend(new PositionsFormSettingsBackend
            {
                PersistId = persistId,
                WindowSettings = WindowPositionSettingsExtensions.CreateDefault()
            });
        }
    }
}
