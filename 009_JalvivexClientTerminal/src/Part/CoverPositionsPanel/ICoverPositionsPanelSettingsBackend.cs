/*
 * Backend cover panel settings. They add one HasValue flag for each shared setting, six in all,
 * and each flag is named after the property it tracks.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Part.CoverPositionsPanel
{
    public interface ICoverPositionsPanelSettingsBackend : ICoverPositionsPanelSettings, ISettingsBackend
    {
        /// <summary>
        /// The flags are stored apart from the values, so a false bool or a null string can still
        /// be marked as set or unset.
        /// </summary>
        bool IsCoverAllButtonVisibleHasValue { get; set; }
        bool IsCoverSelectedButtonVisibleHasValue { get; set; }
        bool IsCoverLongsButtonVisibleHasValue { get; set; }
        bool IsCoverShortsButtonVisibleHasValue { get; set; }
        bool DefaultUSCoverDestinationHasValue { get; set; }
        bool DefaultUSUSDTCoverDestinationHasValue { get; set; }
    }
}
