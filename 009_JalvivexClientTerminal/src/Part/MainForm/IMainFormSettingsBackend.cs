/*
 * Backend form of the main form settings, which adds a HasValue flag for both of its values.
 */
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.MainForm
{
    public interface IMainFormSettingsBackend : IMainFormSettings, ISettingsBackend
    {
        bool IsCollapsedHasValue { get; set; }
        bool ExpandedHeightHasValue { get; set; }
    }
}
