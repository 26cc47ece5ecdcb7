/*
 * Lets code outside a class raise its PropertyChanged event by property name. The JetBrains
 * attribute lets tooling check that the name passed in is valid.
 */
using System.ComponentModel;
using JetBrains.Annotations;

namespace Jalvivex.ClientTerminal.Framework.AutoNotify
{
    public interface IAutoNotifyPropertyChanged : INotifyPropertyChanged
    {
        [NotifyPropertyChangedInvocator]
        void RaisePropertyChanged(string propertyName);
    }
}
