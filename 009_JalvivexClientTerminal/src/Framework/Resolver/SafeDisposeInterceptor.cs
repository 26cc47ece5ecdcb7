/*
 * Castle interceptor that lets Dispose reach the target at most once per interceptor instance and
 * keeps its exceptions from propagating. Other methods pass straight through. The first Dispose
 * proceeds, and any exception is logged as fatal and swallowed. Later Dispose calls return without
 * reaching the target.
 */
using System;
using Castle.DynamicProxy;
using NLog;

namespace Jalvivex.ClientTerminal.Framework.Resolver
{
    public class SafeDisposeInterceptor : IInterceptor
    {
        private readonly string _methodName;

        private bool _usedByDispose;
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public SafeDisposeInterceptor()
        {
            _methodName = nameof(IDisposable.Dispose);
            _usedByDispose = false;
        }

        public void Intercept(IInvocation invocation)
        {
            if (invocation.Method.Name != _methodName)
            {
                invocation.Proceed();
                return;
            }

            if (_usedByDispose)
            {
                return;
            }

            // The flag is set before proceeding, so a Dispose that fails still counts and is not
            // retried.
            _usedByDispose = true;

            try
            {
                invocation.Proceed();
            }
            catch (System.Exception ex)
            {
                _logger.FatalException("Exception during dispose of object", ex);
            }
        }
    }
}
