/*
 * Gathers the twitter window's frontend settings contract from the shared settings, notification,
 * saving and linkable window presenter interfaces, adding no members.
 */
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Part.TwitterForm {
  public interface ITwitterFormSettingsFrontend : ITwitterFormSettings, ISettings, INotifyPropertyChangingEx, INotifyPropertyChanged, ISavable, ILinkableWindowPresenterSettingsFrontend {
  }
}
