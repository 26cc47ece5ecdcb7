/*
 * Dictionary with object keys and values and no added members.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Services
{
    public class ObjectDictionary : Dictionary<object, object>
    {
    }
}
