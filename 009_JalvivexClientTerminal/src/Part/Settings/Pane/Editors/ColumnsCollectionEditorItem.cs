using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColumnsCollectionEditor;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    /// <summary>
    /// The columns of a grid, in their order, each with a check box for its visibility.
    /// </summary>
    public class ColumnsCollectionEditorItem : EditorItemBase
    {
        private readonly ColumnsCollectionViewModel viewModel;

        public ColumnsCollectionEditorItem(string label, IEnumerable collection, string headerPropertyName, string visibilityPropertyName)
            : base(label, new ListBox { ItemTemplate = CreateItemTemplate() }, ItemsControl.ItemsSourceProperty)
        {
            var itemType = collection.GetType().GetInterfaces()
                .First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)).GetGenericArguments()[0];
            viewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<ColumnsCollectionViewModel>();
            viewModel.HeaderPropertyName = headerPropertyName;
            viewModel.VisibilityPropertyName = visibilityPropertyName;
            viewModel.HeaderPropertyInfo = itemType.GetProperty(headerPropertyName);
            viewModel.VisibilityPropertyInfo = itemType.GetProperty(visibilityPropertyName);
            viewModel.Collection = collection;
            SetValueBinding(new Binding(nameof(ColumnsCollectionViewModel.Items)) { Source = viewModel });
        }

        private static DataTemplate CreateItemTemplate()
        {
            var checkBox = new FrameworkElementFactory(typeof(CheckBox));
            checkBox.SetBinding(ContentControl.ContentProperty, new Binding(nameof(ColumnItemViewModel.Header)));
            checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding(nameof(ColumnItemViewModel.IsVisible)));
            return new DataTemplate { VisualTree = checkBox };
        }

        public override void Dispose()
        {
            base.Dispose();
            viewModel.Dispose();
        }
    }

    public static class ColumnsCollectionEditorPaneExtension
    {
        public static IEditorPane AddColumnsCollectionEditor(this IEditorPane pane, string label, IEnumerable collection, string headerPropertyName, string visibilityPropertyName)
        {
            return pane.AddCustomEditor(new ColumnsCollectionEditorItem(label, collection, headerPropertyName, visibilityPropertyName), true);
        }
    }
}
