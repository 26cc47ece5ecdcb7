using Jalvivex.ClientTerminal.Framework.Settings.Collection;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColumnsCollectionEditor
{
  public static class ColumnsCollectionEditorEditorPaneExtension
  {
    /// <summary>
    /// Adds a column order and visibility editor over the members' header and visibility
    /// properties; returns the pane for chaining.
    /// </summary>
    public static IEditorPane AddColumnsCollectionEditor<T>(this IEditorPane pane, string label, ISettingsBindingList<T> collection,
      string headerPropertyName, string visibilityPropertyName) where T : class, ISettingsBindingListMember
    {
      var editor = new ColumnsCollectionEditor(label);
      editor.SelectCollection(collection, headerPropertyName, visibilityPropertyName);
      pane.AddEditor(editor, false);

      return pane;
    }
  }
}
