using System.Collections.Generic;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Services
{
    /// <summary>
    ///     A List of object that can be markup extended for use in a CompositeCollection.
    /// </summary>
    public class ObjectList : List<object>
    {
    }
}
