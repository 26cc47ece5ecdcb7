/*
 * Fluent builder for a settings group. Every method returns IGroupSettingsObject, so calls chain,
 * e.g. SetSectionName(s).SetGroupName(g).ShowDefaultItem().
 */
namespace Jalvivex.ClientTerminal.Part.Settings {
  public interface IGroupSettingsObject {
    IGroupSettingsObject SetSectionName(string sectionName);
    IGroupSettingsObject SetGroupName(string groupName);
    IGroupSettingsObject ShowGroupItemId(string persistId, string categoryId = null);
    IGroupSettingsObject ShowDefaultItem(bool showDefaultItem = true);
    IGroupSettingsObject ShowOpenWindows(bool showOpenWindows = true);
    /// <summary>
    /// Unlike ShowGroupItemId, both categoryId and title are required here and have no default.
    /// </summary>
    IGroupSettingsObject ShowPersistId(string persistId, string categoryId, string title);
  }
}
