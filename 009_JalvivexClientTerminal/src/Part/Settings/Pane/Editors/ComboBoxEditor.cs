/*
 * Wraps a ComboBox as a settings editor: the setting binds to the combo box's SelectedItem, and
 * the choices come from the editor's Items dependency property. The constructor binds Items into
 * ItemsSource, so assigning a new collection to Items replaces the list shown.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    /// <summary>
    /// Picks the value out of Items.
    /// </summary>
    public class ComboBoxEditor : EditorItemBase
    {
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(nameof(Items),
            typeof(ObservableCollection<object>), typeof(ComboBoxEditor));

        private readonly ComboBox comboBox;

        public ComboBoxEditor(string label)
            : this(label, new ComboBox())
        {
        }

        /// <summary>
        /// The private constructor lets the one ComboBox instance go to the base as the value
        /// target and also be kept for DisplayMemberPath.
        /// </summary>
        private ComboBoxEditor(string label, ComboBox comboBox)
            : base(label, comboBox, Selector.SelectedItemProperty)
        {
            this.comboBox = comboBox;
            comboBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(Items)) { Source = this });
        }

        public ObservableCollection<object> Items
        {
            get { return (ObservableCollection<object>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public string DisplayMemberPath
        {
            get { return comboBox.DisplayMemberPath; }
            set { comboBox.DisplayMemberPath = value; }
        }
    }
}
