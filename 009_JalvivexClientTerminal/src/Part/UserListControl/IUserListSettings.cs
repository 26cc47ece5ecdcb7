/*
 * User list display and filter settings: a font, three colors, a text filter, three bool filters
 * and a market.
 */
using Jalvivex.Config.Enums;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.UserListControl {
  public interface IUserListSettings {
    StorableFont Font { get; set; }
    StorableColor DefaultFontColor { get; set; }
    StorableColor GridBackgroundColor { get; set; }
    StorableColor SelectionBackgroundColor { get; set; }
    string Filter { get; set; }
    bool ShowAutoflatProblemsOnly { get; set; }
    bool ShowBadRiskRatioOnly { get; set; }
    bool ShowCloseOnly { get; set; }
    MajorMarkets Market { get; set; }
  }
}
