/*
 * Builds a color collection editor with the given label, points it at the settings collection and
 * property name, adds it to the pane with false as the second argument, and returns the same pane
 * so calls can be chained.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColorCollectionEditor
{
  public static class ColorCollectionEditorEditorPaneExtension
  {
    public static IEditorPane AddColorCollectionEditor<T>(this IEditorPane pane, string label, ISettingsBindingList<T> collection, string propertyName) where T : class, ISettingsBindingListMember
    {
      var editor = new ColorCollectionEditor(label);
      editor.SelectCollection(collection, propertyName);
      pane.AddEditor(editor, false);

      return pane;
    }
  }
}
