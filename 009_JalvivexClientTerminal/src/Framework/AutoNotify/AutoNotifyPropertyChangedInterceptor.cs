using System;
using Castle.DynamicProxy;

namespace Jalvivex.ClientTerminal.Framework.AutoNotify
{
    /// <summary>
    /// Raises PropertyChanged on the proxy after each property setter has run.
    /// </summary>
    [Serializable]
    public class AutoNotifyPropertyChangedInterceptor : IInterceptor
    {
        public virtual void Intercept(IInvocation invocation)
        {
            invocation.Proceed();
            string propertyName = AutoNotifyUtils.GetSetterPropertyName(invocation);
            if (propertyName != null)
                (invocation.Proxy as IAutoNotifyPropertyChanged)?.RaisePropertyChanged(propertyName);
        }
    }
}
