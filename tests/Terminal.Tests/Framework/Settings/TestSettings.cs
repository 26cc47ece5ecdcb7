using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;

namespace Terminal.Tests.Framework.Settings
{
    public class ItemBackend : SettingsBindingListMemberBase
    {
        protected string name;

        public virtual string Name
        {
            get { return name; }
            set { name = value; NotifyPropertyChanged(() => Name); }
        }
    }

    [FrontendSettingsType(typeof(ListSettings))]
    public class ListSettingsBackend : AbstractSettingsBackend
    {
        public List<ItemBackend> Items { get; set; } = new List<ItemBackend>();
        public bool ItemsHasValue { get; set; }
    }

    public abstract class ListSettings : AbstractSettings
    {
        protected ListSettings(ListSettingsBackend backend)
            : base(backend)
        {
            Items = new SettingsBindingListCollectionWrapper<ItemBackend>(backend.Items, () => backend.ItemsHasValue, b => backend.ItemsHasValue = b, this);
        }

        public IList<ItemBackend> Items { get; }
    }
}
