/*
 * Editor item that exposes its WPF Control. It is IDisposable, which gives its holder a point to
 * release it.
 */
using System;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane {
  public interface IEditorItem : IDisposable {
    Control EditorControl { get; }
  }
}
