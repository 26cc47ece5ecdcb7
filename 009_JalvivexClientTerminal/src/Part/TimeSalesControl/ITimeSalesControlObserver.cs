/*
 * Observer contract for the time and sales control, with HandleLoaded as its one member.
 */
namespace Jalvivex.ClientTerminal.Part.TimeSalesControl {
  public interface ITimeSalesControlObserver {
    void HandleLoaded();
  }
}
