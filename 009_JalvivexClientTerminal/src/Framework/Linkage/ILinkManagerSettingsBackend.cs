/*
 * Storage-side link manager settings: the link groups as a replaceable List with a
 * LinkGroupsHasValue flag.
 */
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;

namespace Jalvivex.ClientTerminal.Framework.Linkage
{
    public interface ILinkManagerSettingsBackend : ILinkManagerSettings, ISettingsBackend, ISavable
    {
        List<LinkGroupSettings> LinkGroups { get; set; }
        bool LinkGroupsHasValue { get; set; }
    }
}
