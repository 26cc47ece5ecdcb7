/*
 * Reason a ticker was rejected. None is 0, so it is the enum's default value.
 */
namespace Jalvivex.ClientTerminal.Part.TickerPanel {
  public enum TickerRejectReason {
    None,
    SameAsPrevious,
    UnknownMarket
  }
}
