/*
 * Keeps link groups. It assigns a window, by its persist id, to a group, exposes the groups as an
 * observable collection, and raises NewSettings.
 */
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Settings;
using System;
using System.Collections.ObjectModel;

namespace Jalvivex.ClientTerminal.Framework.Linkage
{
    public interface ILinkManager : ISettingsAware<LinkManagerSettings>
    {
        event EventHandler NewSettings;
        void SetLinkGroup(string windowPersistId, string linkGroup);
        ObservableCollection<ILinkGroupSettings> Groups { get; }
    }
}
