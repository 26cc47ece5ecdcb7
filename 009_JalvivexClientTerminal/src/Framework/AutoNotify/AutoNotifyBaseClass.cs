using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Framework.AutoNotify
{
    /// <summary>
    /// Base of view models whose virtual setters raise PropertyChanged through the AutoNotify
    /// interceptors; RaisePropertyChanged raises it by hand.
    /// </summary>
    public abstract class AutoNotifyBaseClass : IAutoNotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            RaisePropertyChanged(Property.NameOf(propertyExpression));
        }
    }
}
