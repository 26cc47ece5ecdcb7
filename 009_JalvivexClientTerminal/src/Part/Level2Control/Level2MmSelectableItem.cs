/*
 * Holds one selectable settings-list entry with a header text and a visibility flag. Setting
 * either one raises a property change notification through the base class's NotifyPropertyChanged.
 */
namespace Jalvivex.ClientTerminal.Part.Level2Control
{
    using Jalvivex.ClientTerminal.Framework.Settings.Collection;

    public class Level2MmSelectableItem : SettingsBindingListMemberBase, ILevel2MmSelectableItem
    {
        protected string header;
        protected bool visible;


        public virtual string Header
        {
            get { return this.header; }
            // The field is stored and the notification raised even when the new value equals the
            // old one.
            set { this.header = value; this.NotifyPropertyChanged(() => this.Header); }
        }

        public virtual bool Visible
        {
            get { return this.visible; }
            set { this.visible = value;this.NotifyPropertyChanged(() => this.Visible); }
        }

        public Level2MmSelectableItem()
        {
        }
    }
}
