/*
 * Base total position row setting, which holds only the size units.
 */
using Jalvivex.ClientTerminal.Framework.Formatting;

namespace Jalvivex.ClientTerminal.Part.TotalPositionRowControl {
  public interface ITotalPositionRowControlSettings {
    SizeUnits SizeUnits { get; set; }
  }
}
