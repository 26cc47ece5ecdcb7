/*
 * Stores a window's own link id and colour, each paired with a flag that tells an explicitly
 * stored value apart from one to inherit from the parent.
 */
using System.Xml.Serialization;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Framework.Linkage
{
    [FrontendSettingsType(typeof(LinkableWindowPresenterSettings))]
    public class LinkableWindowPresenterSettingsBackend : WindowPresenterSettingsBackend, ILinkableWindowPresenterSettingsBackend
    {
        protected string linkId;
        protected StorableColor linkColor;

        public LinkableWindowPresenterSettingsBackend()
        {

        }

        public string LinkId
        {
            get { return linkId; }
            set { linkId = value; }
        }

        /// <summary>
        /// Kept apart from linkId: assigning LinkId here does not set it, only the frontend setter
        /// does.
        /// </summary>
        public bool LinkIdHasValue { get; set; }

        public StorableColor LinkColor
        {
            get { return linkColor; }
            set { linkColor = value; }
        }

        public bool LinkColorHasValue { get; set; }
    }
}
