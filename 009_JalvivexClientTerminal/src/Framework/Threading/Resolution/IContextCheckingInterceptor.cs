/*
 * Castle DynamicProxy interceptor that holds a settable IDispatcherProvider.
 */
using Castle.DynamicProxy;

namespace Jalvivex.ClientTerminal.Framework.Threading.Resolution {
    public interface IContextCheckingInterceptor : IInterceptor {
        IDispatcherProvider DispatcherProvider { get; set; }
    }
}
