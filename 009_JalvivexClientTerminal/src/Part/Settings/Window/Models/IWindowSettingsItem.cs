/*
 * One window's entry in the settings window. WindowType is read-only, while the persist id,
 * category, settings, initial snapshot, installer and both titles are all settable.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using System;

namespace Jalvivex.ClientTerminal.Part.Settings.Window.Models {
  public interface IWindowSettingsItem {
    Type WindowType { get; }
    string PersistId { get; set; }
    string CategoryId { get; set; }

    ISettings Settings { get; set; }
    ISettingsSnapshot InitialSettingsSnapshot { get; set; }
    ISettingsInterfaceInstaller InterfaceInstaller { get; set; }
    string Title { get; set; }
    string SectionTitle { get; set; }
  }
}
