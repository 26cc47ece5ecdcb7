/*
 * Shows enum choices in a ComboBox whose selected item is bound two-way to the editor's own Value,
 * which is itself the target of the setting binding (valueOnEditor). Each item is drawn through a
 * template whose text comes from GetDisplayName, so override names win over the enum's display
 * name. When no items were passed in, the list is filled from the enum type of the first enum
 * Value that arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Wpf.Converters;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    /// <summary>
    /// Picks an enum value from the available items, or from all values of the value's enum type
    /// when none were given. Items show their display names unless overridden.
    /// </summary>
    public class EnumEditor : EditorItemBase
    {
        /// <summary>
        /// BindsTwoWayByDefault lets bindings made without a mode still write back; the change
        /// callback is what fills the item list.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(object), typeof(EnumEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((EnumEditor)d).OnValueChanged(e.NewValue)));

        private readonly ComboBox comboBox;
        private IDictionary<object, string> displayNames;

        public EnumEditor(string label, IList availableItems = null)
            : this(label, new ComboBox { ItemsSource = availableItems })
        {
        }

        private EnumEditor(string label, ComboBox comboBox)
            : base(label, comboBox, ValueProperty, true)
        {
            this.comboBox = comboBox;
            var text = new FrameworkElementFactory(typeof(TextBlock));
            // The binding has no path, so the converter receives each item itself.
            text.SetBinding(TextBlock.TextProperty, new Binding { Converter = new FunctionMappedConverter(GetDisplayName) });
            comboBox.ItemTemplate = new DataTemplate { VisualTree = text };
            comboBox.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(Value)) { Source = this, Mode = BindingMode.TwoWay });
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public void OverrideValueDisplayNames(IDictionary<object, string> names)
        {
            displayNames = names;
        }

        private string GetDisplayName(object value)
        {
            if (value != null && displayNames != null && displayNames.TryGetValue(value, out var name))
                return name;
            return value is Enum enumValue ? DisplayNameHelper.GetEnumValueDisplayName(enumValue) : value?.ToString();
        }

        private void OnValueChanged(object value)
        {
            // Only the first enum value fills the list: once ItemsSource is set, later values,
            // even of another enum type, leave it as it is, and null or non-enum values never fill
            // it.
            if (comboBox.ItemsSource == null && value is Enum)
                comboBox.ItemsSource = Enum.GetValues(value.GetType());
        }
    }
}
