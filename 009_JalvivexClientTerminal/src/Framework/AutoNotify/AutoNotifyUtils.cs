using Castle.DynamicProxy;

namespace Jalvivex.ClientTerminal.Framework.AutoNotify
{
    public static class AutoNotifyUtils
    {
        /// <summary>
        /// One generator for all proxies, so each proxy type is generated once and reused.
        /// </summary>
        public static readonly ProxyGenerator PersistentProxyGenerator = new ProxyGenerator();

        /// <summary>
        /// The property a one-argument setter call sets; null for any other call.
        /// </summary>
        public static string GetSetterPropertyName(IInvocation invocation)
        {
            var method = invocation.Method;
            return method.IsSpecialName && method.Name.StartsWith("set_") && invocation.Arguments.Length == 1 ? method.Name.Substring(4) : null;
        }
    }
}
