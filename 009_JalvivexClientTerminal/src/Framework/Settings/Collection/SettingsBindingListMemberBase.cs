using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Framework.Settings.Collection
{
    /// <summary>
    /// Base of list members: setters call NotifyPropertyChanged, which the owning list turns into
    /// a change of the list.
    /// </summary>
    public abstract class SettingsBindingListMemberBase : AbstractSettingsBackend, ISettingsBindingListMember
    {
        /// <summary>
        /// Virtual, so a handler added through a list proxy reaches the item the proxy points at.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Property.NameOf(propertyExpression)));
        }

        /// <summary>
        /// A clone must not tell the original's listeners about its changes.
        /// </summary>
        public override void ClearEventHandlers()
        {
            base.ClearEventHandlers();
            PropertyChanged = null;
        }
    }
}
