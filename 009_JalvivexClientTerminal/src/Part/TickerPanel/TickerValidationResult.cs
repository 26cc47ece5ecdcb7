/*
 * Outcome of ticker validation. Valid is 0, so a default value reads as Valid.
 */
namespace Jalvivex.ClientTerminal.Part.TickerPanel {
  public enum TickerValidationResult {
    Valid,
    UnknownMarket,
    NoSuchTicker
  }
}
