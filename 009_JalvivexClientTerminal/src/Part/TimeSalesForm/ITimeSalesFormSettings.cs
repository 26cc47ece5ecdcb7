/*
 * Base time and sales form settings: link info, a filter switch and a long size filter.
 */
using Jalvivex.ClientTerminal.Framework.Linkage;

namespace Jalvivex.ClientTerminal.Part.TimeSalesForm {
  public interface ITimeSalesFormSettings {
    LinkInfoWrapper LinkInfo { get; set; }
    bool UseFilter { get; set; }
    long SizeFilter { get; set; }
  }
}
