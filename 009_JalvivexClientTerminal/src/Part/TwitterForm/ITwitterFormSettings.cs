/*
 * Base Twitter form setting, which holds only the link info.
 */
using Jalvivex.ClientTerminal.Framework.Linkage;

namespace Jalvivex.ClientTerminal.Part.TwitterForm {
  public interface ITwitterFormSettings {
    LinkInfoWrapper LinkInfo { get; set; }
  }
}
