/*
 * Direction for moving an item in a color list. Up is 0, so it is the default value.
 */
namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColorCollectionEditor {
  public enum MoveColorItemDirection {
    Up, Down
  }
}
