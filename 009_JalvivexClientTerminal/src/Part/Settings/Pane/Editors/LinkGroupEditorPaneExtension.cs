/*
 * Offers one window's link group as a combo box choice. The value is bound to an adapter whose
 * LinkId reads and writes the link manager directly, so the selection reflects and changes the
 * live grouping rather than a stored setting.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Jalvivex.ClientTerminal.Framework.Linkage;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane.Editors
{
    public static class LinkGroupEditorPaneExtension
    {
        /// <summary>
        /// Adds a choice of the link manager's groups for the window with this persist id; the
        /// empty first item takes the window out of any group.
        /// </summary>
        public static IEditorPane AddLinkGroupEditor(this IEditorPane pane, string label, ILinkManager linkManager, string persistId)
        {
            var editor = new ComboBoxEditor(label)
            {
                Items = new ObservableCollection<object>(new[] { string.Empty }.Concat(linkManager.Groups.Select(group => group.LinkId)))
            };
            editor.SetValueBinding(new LinkGroupChoice(linkManager, persistId), nameof(LinkGroupChoice.LinkId));
            pane.AddEditor(editor);

            return pane;
        }

        private class LinkGroupChoice
        {
            private readonly ILinkManager linkManager;
            private readonly string persistId;

            public LinkGroupChoice(ILinkManager linkManager, string persistId)
            {
                this.linkManager = linkManager;
                this.persistId = persistId;
            }

            public object LinkId
            {
                // Returns the first group holding the persist id, or the empty string when none
                // does, which matches the empty first item.
                get { return linkManager.Groups.FirstOrDefault(group => group.Items.Contains(persistId))?.LinkId ?? string.Empty; }
                set { linkManager.SetLinkGroup(persistId, string.IsNullOrEmpty((string)value) ? null : (string)value); }
            }
        }
    }
}
