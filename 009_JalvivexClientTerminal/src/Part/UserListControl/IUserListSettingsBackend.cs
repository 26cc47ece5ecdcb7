/*
 * Storage-side user list settings. Each of the nine settings has a HasValue flag, and GridSettings
 * holds the grid's backend settings.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.UserListControl {
  public interface IUserListSettingsBackend : IUserListSettings, ISettingsBackend, ISavable {
    bool FontHasValue { get; set; }
    bool DefaultFontColorHasValue { get; set; }
    bool GridBackgroundColorHasValue { get; set; }
    bool SelectionBackgroundColorHasValue { get; set; }
    /// <summary>
    /// GridSettings sits among the flags but has no flag of its own.
    /// </summary>
    IDataGridSettingsBackend GridSettings { get; set; }
    bool FilterHasValue { get; set; }
    bool ShowAutoflatProblemsOnlyHasValue { get; set; }
    bool ShowBadRiskRatioOnlyHasValue { get; set; }
    bool ShowCloseOnlyHasValue { get; set; }
    bool MarketHasValue { get; set; }
  }
}
