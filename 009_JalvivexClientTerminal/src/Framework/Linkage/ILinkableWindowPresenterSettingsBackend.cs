/*
 * Storage-side link settings of a window presenter, with a HasValue flag each for the link id and
 * the link color.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Framework.Linkage
{
    public interface ILinkableWindowPresenterSettingsBackend : ILinkableWindowPresenterSettings, ISettingsBackend, ISavable
    {
        bool LinkIdHasValue { get; set; }
        bool LinkColorHasValue { get; set; }
    }
}
