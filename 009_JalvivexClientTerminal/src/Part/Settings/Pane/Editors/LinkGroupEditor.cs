using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Jalvivex.ClientTerminal.Framework.Linkage;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    /// <summary>
    /// The link groups to pick from for one window; picking one puts the window's persist id in it.
    /// </summary>
    public class LinkGroupEditor : EditorItemBase
    {
        public LinkGroupEditor(string label, ILinkManager linkManager, string persistId)
            : this(label, new ComboBox { DisplayMemberPath = "LinkId", ItemsSource = linkManager.Groups }, linkManager, persistId)
        {
        }

        private LinkGroupEditor(string label, ComboBox comboBox, ILinkManager linkManager, string persistId)
            : base(label, comboBox, Selector.SelectedItemProperty)
        {
            comboBox.SelectedItem = linkManager.Groups.FirstOrDefault(g => g.Items != null && g.Items.Contains(persistId));
            comboBox.SelectionChanged += (s, e) => linkManager.SetLinkGroup(persistId, (comboBox.SelectedItem as ILinkGroupSettings)?.LinkId);
        }
    }

    public static class LinkGroupEditorPaneExtension
    {
        public static IEditorPane AddLinkGroupEditor(this IEditorPane pane, string label, ILinkManager linkManager, string persistId)
        {
            return pane.AddCustomEditor(new LinkGroupEditor(label, linkManager, persistId), false);
        }
    }
}
