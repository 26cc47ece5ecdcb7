/*
 * Direction for moving an item in a column list. Up is 0, so it is the default value.
 */
namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColumnsCollectionEditor {
  public enum MoveColumnItemDirection {
    Up, Down
  }
}
