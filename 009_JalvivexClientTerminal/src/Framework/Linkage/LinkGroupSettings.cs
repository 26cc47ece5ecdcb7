/*
 * Holds one link group's bindable settings: its id, link info, color and list of item strings,
 * with each setter raising a change notification for its property.
 */
namespace Jalvivex.ClientTerminal.Framework.Linkage
{
    using Jalvivex.ClientTerminal.Framework.Settings.Collection;
    using Jalvivex.ClientTerminal.Framework.Settings.Library;
    using System.Collections.ObjectModel;
    using System.Drawing;

    public class LinkGroupSettings : SettingsBindingListMemberBase, ILinkGroupSettings
    {
        protected string linkId;
        /// <summary>
        /// Link info starts as LinkInfo.Empty and the color as white, while Items stays null until
        /// it is assigned.
        /// </summary>
        protected LinkInfoWrapper linkInfo = Data.LinkInfo.Empty;
        protected StorableColor linkColor = Color.FromArgb(255, 255, 255);
        protected ObservableCollection<string> items;

        public virtual string LinkId
        {
            get { return linkId; }
            // Setters store the value unchecked, so a null or repeated value is accepted and still
            // notifies.
            set { linkId = value; NotifyPropertyChanged(() => LinkId); }
        }

        public virtual LinkInfoWrapper LinkInfo
        {
            get { return linkInfo; }
            set { linkInfo = value; NotifyPropertyChanged(() => LinkInfo); }
        }

        public virtual StorableColor LinkColor
        {
            get { return linkColor; }
            set { linkColor = value; NotifyPropertyChanged(() => LinkColor); }
        }

        public virtual ObservableCollection<string> Items
        {
            get { return items; }
            set { items = value; NotifyPropertyChanged(() => Items); }
        }
    }
}
