/*
 * Builds hardcoded default settings for a watch list window under the requested persist id. The
 * defaults have an empty item list, default grid settings and a default window position. Each call
 * wraps a new backend, so no two windows share the default lists.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.WatchListControl;

namespace Jalvivex.ClientTerminal.Part.WatchListForm {
    public class WatchListFormSettingsInstaller : ISettingsInstaller {
        public ISettings GetHardcodedDefaults(string persistId, Type windowType) {
            // Custom hard-coded settings for Watch Lists
            if(persistId == WatchListFormPresenter.WatchListCategoryId) {
                return SettingsWrapper.WrapBackend(new WatchListFormSettingsBackend {
                    PersistId = persistId,
                    DisplaySettings = new WatchListSettingsBackend {
                        Items = new List<WatchListItem>(),
                        GridSettings = new DataGridSettingsBackend(),
                    },
                    WindowSettings = WindowPositionSettingsExtensions.CreateDefault(),
                });
            }

            return SettingsWrapper.WrapBackend(new WatchListFormSettingsBackend {
                PersistId = persistId,
                DisplaySettings = new WatchListSettingsBackend {
                    Items = new List<WatchListItem>(),
                    GridSettings = new DataGridSettingsBackend(),
                },
                WindowSettings = WindowPositionSettingsExtensions.CreateDefault(),
            });
        }
    }
}
