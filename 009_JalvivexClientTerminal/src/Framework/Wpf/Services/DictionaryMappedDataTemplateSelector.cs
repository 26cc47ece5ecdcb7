/*
 * Picks a DataTemplate for an item by checking each Map key as a Type and returning the value of
 * the first key the item's runtime type can be assigned to, or null for a null item or no match.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Services
{
    [ContentProperty("Map")]
    public class DictionaryMappedDataTemplateSelector : DataTemplateSelector
    {
        public IDictionary Map { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null)
                return null;

            var itemType = item.GetType();

            // The first match in the dictionary's enumeration order wins, so if both a base type
            // and a derived type are keys, which one is chosen depends on that order.
            foreach (var key in Map.Keys)
            {
                var keyType = (Type)key;
                if (keyType.IsAssignableFrom(itemType))
                    return (DataTemplate)Map[key];
            }

            return null;
        }
    }
}
