using System;
using System.Reflection;
using Castle.DynamicProxy;

namespace Jalvivex.ClientTerminal.Framework.AutoNotify
{
    /// <summary>
    /// Raises PropertyChanged on the proxy after a property setter, only when the value read back
    /// differs from the one read before (a property without a getter always raises).
    /// </summary>
    [Serializable]
    public class AutoNotifyPropertyRealChangedInterceptor : IInterceptor
    {
        public virtual void Intercept(IInvocation invocation)
        {
            string propertyName = AutoNotifyUtils.GetSetterPropertyName(invocation);
            var getter = propertyName == null ? null : invocation.Method.DeclaringType.GetMethod("get_" + propertyName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            object oldValue = getter?.Invoke(invocation.Proxy, null);
            invocation.Proceed();
            if (propertyName != null && (getter == null || !Equals(oldValue, getter.Invoke(invocation.Proxy, null))))
                (invocation.Proxy as IAutoNotifyPropertyChanged)?.RaisePropertyChanged(propertyName);
        }
    }
}
