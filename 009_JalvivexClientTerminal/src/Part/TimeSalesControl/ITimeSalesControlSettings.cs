/*
 * Display settings shared by the time and sales frontend and backend interfaces: fourteen colors,
 * a font, separate size units for Print and Baq sizes, and two bool flags.
 */
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.TimeSalesControl {
  public interface ITimeSalesControlSettings {
    /// <summary>
    /// Two backgrounds apply to default rows, and four foregrounds cover rising, falling and flat
    /// bid/ask rows.
    /// </summary>
    StorableColor DefaultPrintBackground { get; set; }
    StorableColor DefaultBidAskBackground { get; set; }
    StorableColor IncreasingBidForeground { get; set; }
    StorableColor IncreasingAskForeground { get; set; }
    StorableColor DecreasingBidForeground { get; set; }
    StorableColor DecreasingAskForeground { get; set; }
    StorableColor FlatBidAskForeground { get; set; }
    /// <summary>
    /// New low and new high are background colors, while the five print positions below are
    /// foreground colors; RecordCategory names the same combinations for new-low and new-high
    /// prints.
    /// </summary>
    StorableColor PrintAtNewLowBackground { get; set; }
    StorableColor PrintAtNewHighBackground { get; set; }
    StorableColor PrintAtBestAskForeground { get; set; }
    StorableColor PrintAtBestBidForeground { get; set; }
    StorableColor PrintInSpreadForeground { get; set; }
    StorableColor PrintAboveBestAskForeground { get; set; }
    StorableColor PrintBelowBestBidForeground { get; set; }
    StorableFont Font { get; set; }
    SizeUnits PrintSizeUnits { get; set; }
    SizeUnits BaqSizeUnits { get; set; }
    bool ShowFractionalLots { get; set; }
    bool ShowLotPrice { get; set; }
  }
}
