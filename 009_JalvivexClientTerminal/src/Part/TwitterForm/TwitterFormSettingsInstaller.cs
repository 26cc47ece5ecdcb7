/*
 * Supplies hardcoded default settings for Twitter windows: a backend carrying the requested
 * persist id and a default window position, wrapped into a settings object.
 */
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;
using Creator = Jalvivex.Config.Reader.Impl.Inpc.InpcRollbackProxyCreator;

namespace Jalvivex.ClientTerminal.Part.TwitterForm {
    public class TwitterFormSettingsInstaller : ISettingsInstaller {
        /// <summary>
        /// Both branches build the same backend, so the result varies only with the persistId
        /// passed in.
        /// </summary>
        public ISettings GetHardcodedDefaults(string persistId, System.Type windowType) {
            return persistId == TwitterFormPresenter.TwitterCategoryId
                ? new TwitterFormSettingsBackend { PersistId = persistId, WindowSettings = WindowPositionSettingsExtensions.CreateDefault() }.WrapBackend()
                : new TwitterFormSettingsBackend { PersistId = persistId, WindowSettings = WindowPositionSettingsExtensions.CreateDefault() }.WrapBackend();
        }
    }
}
