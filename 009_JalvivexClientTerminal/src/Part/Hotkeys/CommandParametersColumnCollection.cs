/*
 * Builds one read-only or editable DataGrid text column per command parameter property, in the
 * order the properties are added. Each cell binds to the row's ParametersDisplay.Display entry for
 * that property name. Its SortMemberPath is set to the same name, which the comparer uses as its
 * SortValue key when given as the sort member.
 */
namespace Jalvivex.ClientTerminal.Part.Hotkeys
{
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Data;

    using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;

    /// <summary>
    /// Provides mechanism for creation of columns for Datagrid, by using a commands parameters property
    /// names and their order
    /// </summary>
    public class CommandParametersColumnCollection : IParametersPropertyCollection
    {
        /// <summary>
        /// Keeps the columns in insertion order, which becomes their display order.
        /// </summary>
        private readonly List<DataGridColumn> columns = new List<DataGridColumn>();

        /// <summary>
        /// Maps each property name to its column so repeated names can be detected.
        /// </summary>
        private readonly Dictionary<string, DataGridColumn> propertyNameHash = new Dictionary<string, DataGridColumn>();

        public DataGridColumn[] ToArray()
        {
            return this.columns.ToArray();
        }

        public IParametersPropertyCollection AddProperty(string propertyName, string displayName, bool editable = false)
        {
            // A repeated property name is ignored, so the first display name and editability stay
            // in effect.
            if (this.propertyNameHash.ContainsKey(propertyName))
            {
                return this;
            }

            var binding = new Binding("ParametersDisplay.Display[" + propertyName + "]")
            {
                Mode = editable ? BindingMode.TwoWay : BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            var column = new DataGridTextColumn
            {
                Binding = binding,
                Header = displayName,
                IsReadOnly = !editable,
                Width = DataGridLength.Auto,
                SortMemberPath = propertyName,
                CanUserSort = true
            };
            this.columns.Add(column);
            this.propertyNameHash.Add(propertyName, column);

            // Returning the collection lets calls be chained.
            return this;
        }
    }
}
