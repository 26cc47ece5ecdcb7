using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    /// <summary>
    /// A check box that carries the label itself.
    /// </summary>
    public class BoolEditor : EditorItemBase
    {
        public BoolEditor(string label)
            : base(null, new CheckBox { Content = label }, ToggleButton.IsCheckedProperty)
        {
        }
    }
}
