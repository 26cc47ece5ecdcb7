/*
 * Settings window pane exposing the editor pane and the tree view model. It raises events for tree
 * selection and for revert, OK and cancel, and SetBreadcrumbs takes the current tree item.
 */
using Jalvivex.ClientTerminal.Part.Settings.Pane;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using System;

namespace Jalvivex.ClientTerminal.Part.Settings.Window {
  public interface ISettingsWindowPane : IDispatcherObject {
    IEditorPane EditorPane { get; }
    ViewModels.TreeViewModel TreeViewModel { get; }

    event Action<object> TreeViewSelected;
    event Action RevertClicked;
    event Action OkClicked;
    event Action CancelClicked;

    void SetBreadcrumbs(ViewModels.TreeViewItemBase currentItem);
  }
}
