/*
 * Pane that collects editor items. stretchVertically is false when omitted, and Clear is the only
 * other member.
 */
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane {
  public interface IEditorPane {
    void AddEditor(IEditorItem editor, bool stretchVertically = false);
    void Clear();
  }
}
