/*
 * Settings editor for a list of colour items, built in code. It shows a list box of
 * swatch-and-name rows bound to a proxied ColorCollectionViewModel, Add, Remove, Up and Down
 * buttons, and a ColorEditor bound to the selected row's Value. SelectCollection binds the editor
 * to one settings list and creates the add, remove and move actions that the buttons call.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.CollectionInfo;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColorCollectionEditor
{
  /// <summary>
  /// Edits a list of colours: one row per item (swatch and name), buttons to add, remove and move
  /// items, and a colour editor for the selected one.
  /// </summary>
  public class ColorCollectionEditor : UserControl, IEditorItem
  {
    private readonly ColorCollectionViewModel viewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<ColorCollectionViewModel>();
    /// <summary>
    /// One colour editor is shared by all rows and rebound on each selection change; with no label
    /// and no alpha channel, it shows colours as #RRGGBB.
    /// </summary>
    private readonly ColorEditor colorEditor = new ColorEditor(null, false);
    /// <summary>
    /// These actions are assigned by SelectCollection, and the buttons invoke them, so
    /// SelectCollection has to run first.
    /// </summary>
    private Action<MoveColorItemDirection> move;
    private Action add;
    private Action<int> remove;

    public ColorCollectionEditor(string label)
    {
      var swatch = new FrameworkElementFactory(typeof(Rectangle));
      swatch.SetValue(WidthProperty, 16.0);
      swatch.SetValue(HeightProperty, 16.0);
      // The swatch and the name both bind to the row's Value, and their converters turn the stored
      // colour into a brush and into text.
      swatch.SetBinding(Shape.FillProperty, new Binding(nameof(CollectionItemViewModel.Value)) { Converter = new StorableColorToSolidColorBrushConverter() });
      var name = new FrameworkElementFactory(typeof(TextBlock));
      name.SetValue(MarginProperty, new Thickness(6, 0, 0, 0));
      name.SetBinding(TextBlock.TextProperty, new Binding(nameof(CollectionItemViewModel.Value)) { Converter = new ColorToStringConverter() });
      var row = new FrameworkElementFactory(typeof(StackPanel));
      row.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
      row.AppendChild(swatch);
      row.AppendChild(name);

      var list = new ListBox { ItemTemplate = new DataTemplate { VisualTree = row }, MinHeight = 60, DataContext = viewModel };
      list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(ColorCollectionViewModel.Items)));
      // The binding is two-way, so setting SelectedIndex after a move also moves the list's
      // selection.
      list.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedIndexProperty, new Binding(nameof(ColorCollectionViewModel.SelectedIndex)) { Mode = BindingMode.TwoWay });
      list.SelectionChanged += (sender, args) => OnSelectionChanged(list.SelectedItem as CollectionItemViewModel);

      var buttons = new StackPanel { Orientation = Orientation.Horizontal };
      buttons.Children.Add(Button("Add", () => add()));
      buttons.Children.Add(Button("Remove", () => { if (viewModel.IsItemSelected) remove(viewModel.SelectedIndex); }));
      buttons.Children.Add(Button("Up", () => move(MoveColorItemDirection.Up)));
      buttons.Children.Add(Button("Down", () => move(MoveColorItemDirection.Down)));

      var panel = new StackPanel();
      panel.Children.Add(new TextBlock { Text = label });
      panel.Children.Add(list);
      panel.Children.Add(buttons);
      panel.Children.Add(colorEditor);
      Content = panel;
    }

    public Control EditorControl
    {
      get { return this; }
    }

    public void SelectCollection<T>(ISettingsBindingList<T> collection, string propertyName) where T : class, ISettingsBindingListMember
    {
      viewModel.PropertyName = propertyName;
      // The property is looked up by name on T, so propertyName has to name a public property of
      // T.
      viewModel.PropertyInfo = typeof(T).GetProperty(propertyName);
      viewModel.CollectionInfo = new CollectionInfo<T>(collection);
      viewModel.Collection = collection;
      add = () => collection.AddNew();
      remove = index => ((IList<T>)collection).RemoveAt(index);
      move = direction =>
      {
        // Example: with 3 items and index 2 selected, Down gives newIndex 3, which fails newIndex
        // < Count, so nothing moves; Up gives newIndex 1, so the item moves to index 1 and the
        // selection follows it.
        int index = viewModel.SelectedIndex, newIndex = direction == MoveColorItemDirection.Up ? index - 1 : index + 1;
        if (viewModel.IsItemSelected && newIndex >= 0 && newIndex < ((IList<T>)collection).Count)
        {
          collection.Move(index, newIndex);
          viewModel.SelectedIndex = newIndex;
        }
      };
    }

    private void OnSelectionChanged(CollectionItemViewModel item)
    {
      viewModel.SelectedItem = item;
      // Bindings are cleared before rebinding so the editor stops writing to the previously
      // selected item; with no selection, the editor is hidden.
      BindingOperations.ClearAllBindings(colorEditor);
      colorEditor.Visibility = item == null ? Visibility.Collapsed : Visibility.Visible;
      if (item != null)
        colorEditor.SetValueBinding(item, nameof(CollectionItemViewModel.Value));
    }

    /// <summary>
    /// Creates a button that runs the given action on each Click, with a common margin and minimum
    /// width.
    /// </summary>
    private static Button Button(string text, Action click)
    {
      var button = new Button { Content = text, Margin = new Thickness(0, 4, 4, 4), MinWidth = 50 };
      button.Click += (sender, args) => click();
      return button;
    }

    public void Dispose()
    {
      colorEditor.Dispose();
      viewModel.Dispose();
    }
  }
}
