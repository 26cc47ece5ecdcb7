/*
 * Cover panel settings: whether each of four cover buttons is visible (all, selected, longs,
 * shorts), and two default cover destinations held as strings.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Part.CoverPositionsPanel
{
    public interface ICoverPositionsPanelSettings
    {
        /// <summary>
        /// Each visibility flag is independent, so all four buttons can be hidden at the same time.
        /// </summary>
        bool IsCoverAllButtonVisible { get; set; }
        bool IsCoverSelectedButtonVisible { get; set; }
        bool IsCoverLongsButtonVisible { get; set; }
        bool IsCoverShortsButtonVisible { get; set; }

        string DefaultUSCoverDestination { get; set; }
        string DefaultUSUSDTCoverDestination { get; set; }
    }
}
