/*
 * Storage-side Twitter form settings, adding the HasValue flag for LinkInfo.
 */
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.TwitterForm {
  public interface ITwitterFormSettingsBackend : ITwitterFormSettings, ISettingsBackend, ISavable {
    bool LinkInfoHasValue { get; set; }
  }
}
