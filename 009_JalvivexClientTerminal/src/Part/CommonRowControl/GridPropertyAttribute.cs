/*
 * Marks a model property as a row cell and carries its id, header, default order and visibility,
 * font weight name, and the types of the converters that cell instances create.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Jalvivex.ClientTerminal.Part.CommonRowControl
{
    public class GridPropertyAttribute : Attribute
    {
        /// <summary>
        /// Ids must be unique within one model type, because the row view model keys its tables on
        /// them.
        /// </summary>
        public int Id { get; set; }
        public string Header { get; set; }
        public int Order { get; set; }
        public string FontWeightString { get; set; }
        public bool IsVisible { get; set; }

        /// <summary>
        /// Instances of this type are created through an activator and cast to
        /// ICommonRowPropertyValueConverter, and ValueConverterParameter is passed to each Convert
        /// call.
        /// </summary>
        public Type ValueConverter { get; set; }
        public object ValueConverterParameter { get; set; }

        public Type HighlightConverter { get; set; }

        public static GridPropertyAttribute GetFor(PropertyInfo property)
        {
            // Includes attributes inherited from overridden base properties, and only the first
            // one found is used.
            var attributes = property.GetCustomAttributes(typeof(GridPropertyAttribute), inherit: true);

            if (attributes.Length == 0)
                return null;

            return (GridPropertyAttribute) attributes[0];
        }

        public static int CompareByOrder(GridPropertyAttribute x1, GridPropertyAttribute x2)
        {
            // Ascending by Order, in the shape List.Sort expects.
            return x1.Order.CompareTo(x2.Order);
        }
    }
}
