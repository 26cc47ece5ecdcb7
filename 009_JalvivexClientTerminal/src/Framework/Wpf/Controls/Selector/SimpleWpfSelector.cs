using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Selector;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Controls.Selector
{
    /// <summary>
    /// A list box of selector items shown by their display names.
    /// </summary>
    public class SimpleWpfSelector<TItem> : ListBox where TItem : ISelectorItem
    {
        public SimpleWpfSelector()
        {
            DisplayMemberPath = nameof(ISelectorItem.DisplayName);
        }
    }
}
