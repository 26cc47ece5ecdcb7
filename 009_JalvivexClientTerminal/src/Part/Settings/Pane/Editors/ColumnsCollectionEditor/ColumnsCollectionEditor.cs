/*
 * Settings editor for grid columns, built in code. Its list box rows are check boxes, bound
 * two-way to ColumnItemViewModel.IsVisible and showing the column header, and Up and Down buttons
 * sit below the list. SelectCollection points the proxied view model at one settings list and at
 * the property names to use, and creates the move action that the buttons call.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.CollectionInfo;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColumnsCollectionEditor
{
  /// <summary>
  /// Edits the order and visibility of grid columns: one row per column (check box and header) and
  /// buttons that move the selected column up or down in the settings list.
  /// </summary>
  public class ColumnsCollectionEditor : UserControl, IEditorItem
  {
    private readonly ColumnsCollectionViewModel viewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<ColumnsCollectionViewModel>();
    /// <summary>
    /// Assigned in SelectCollection, and the Up and Down buttons invoke it, so that call has to
    /// come first.
    /// </summary>
    private Action<MoveColumnItemDirection> move;

    public ColumnsCollectionEditor(string label)
    {
      var check = new FrameworkElementFactory(typeof(CheckBox));
      // The binding is two-way, so ticking a row writes through IsVisible into the settings item.
      check.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding(nameof(ColumnItemViewModel.IsVisible)) { Mode = BindingMode.TwoWay });
      check.SetBinding(ContentControl.ContentProperty, new Binding(nameof(ColumnItemViewModel.Header)));

      var list = new ListBox { ItemTemplate = new DataTemplate { VisualTree = check }, MinHeight = 60, DataContext = viewModel };
      list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(ColumnsCollectionViewModel.Items)));
      list.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedIndexProperty, new Binding(nameof(ColumnsCollectionViewModel.SelectedIndex)) { Mode = BindingMode.TwoWay });
      // Keeps the view model's SelectedItem in step with the list, while SelectedIndex is bound
      // separately.
      list.SelectionChanged += (sender, args) => viewModel.SelectedItem = list.SelectedItem as ColumnItemViewModel;

      var buttons = new StackPanel { Orientation = Orientation.Horizontal };
      buttons.Children.Add(Button("Up", () => move(MoveColumnItemDirection.Up)));
      buttons.Children.Add(Button("Down", () => move(MoveColumnItemDirection.Down)));

      var panel = new StackPanel();
      panel.Children.Add(new TextBlock { Text = label });
      panel.Children.Add(list);
      panel.Children.Add(buttons);
      Content = panel;
    }

    public Control EditorControl
    {
      get { return this; }
    }

    public void SelectCollection<T>(ISettingsBindingList<T> collection, string headerPropertyName, string visibilityPropertyName) where T : class, ISettingsBindingListMember
    {
      viewModel.HeaderPropertyName = headerPropertyName;
      viewModel.VisibilityPropertyName = visibilityPropertyName;
      // Both properties are looked up by name on T; the header may be of any type, but the
      // visibility property has to be a bool.
      viewModel.HeaderPropertyInfo = typeof(T).GetProperty(headerPropertyName);
      viewModel.VisibilityPropertyInfo = typeof(T).GetProperty(visibilityPropertyName);
      viewModel.CollectionInfo = new CollectionInfo<T>(collection);
      viewModel.Collection = collection;
      move = direction =>
      {
        // Example: with 4 columns and index 0 selected, Up gives newIndex -1 and nothing happens;
        // Down moves the column to index 1 and sets SelectedIndex to 1, which the two-way binding
        // passes on to the list.
        int index = viewModel.SelectedIndex, newIndex = direction == MoveColumnItemDirection.Up ? index - 1 : index + 1;
        if (viewModel.IsItemSelected && newIndex >= 0 && newIndex < ((IList<T>)collection).Count)
        {
          collection.Move(index, newIndex);
          viewModel.SelectedIndex = newIndex;
        }
      };
    }

    private static Button Button(string text, Action click)
    {
      var button = new Button { Content = text, Margin = new Thickness(0, 4, 4, 4), MinWidth = 50 };
      button.Click += (sender, args) => click();
      return button;
    }

    public void Dispose()
    {
      viewModel.Dispose();
    }
  }
}
