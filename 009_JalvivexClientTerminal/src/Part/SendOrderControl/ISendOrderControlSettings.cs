/*
 * Defines the display modes of the order entry header and the order entry control's options: the
 * header mode, two share quantity field switches, a multiplier, a default destination, and lot
 * price display.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.SendOrderControl
{
    /// <summary>
    /// Тип отображения верхней панели для ввода и отправки ордеров.
    /// </summary>
    public enum SendOrderControlHeaderDisplayType
    {
        /// <summary>
        /// Display names come from UniversalDisplayName, and the members keep implicit values 0, 1
        /// and 2.
        /// </summary>
        [UniversalDisplayName("Show All")]
        ShowAll,

        [UniversalDisplayName("Hide Bars Titles")]
        HideBarsTitles,

        [UniversalDisplayName("Hide All")]
        HideAll
    }

    public interface ISendOrderControlSettings
    {
        SendOrderControlHeaderDisplayType HeaderDisplayType { get; set; }
        bool UsShowSharesQuantityFields { get; set; }
        bool UtexShowSharesQuantityFields { get; set; }
        int NumPudMultiplier { get; set; }
        string UsDefaultDestination { get; set; }
        bool ShowLotPrice { get; set; }
    }
}
