/*
 * Binding-facing link manager settings: the link groups as a get-only ISettingsBindingList.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;

namespace Jalvivex.ClientTerminal.Framework.Linkage
{
    public interface ILinkManagerSettingsFrontend : ILinkManagerSettings, ISettings
    {
        ISettingsBindingList<LinkGroupSettings> LinkGroups { get; }
    }
}
