/*
 * Castle DynamicProxy interceptor that lets calls to methods of TInterface and its inherited
 * interfaces proceed only on the thread reported by DispatcherProvider, while every other method
 * passes straight through. The constructor records the tracked methods up front, and
 * DispatcherProvider must be assigned before the first tracked call or that call throws.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

using Castle.DynamicProxy;

using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Framework.Threading.Resolution
{
    public class ContextCheckingInterceptor<TInterface> : IContextCheckingInterceptor, IInterceptor
    {
        public ContextCheckingInterceptor()
        {
            foreach (MethodInfo method in CollectMethods(typeof(TInterface)))
            {
                // Methods are tracked by MethodInfo hash code, and Intercept looks up
                // invocation.Method the same way.
                methodsUnderSurveillance.Add(method.GetHashCode());
            }
        }

        private readonly HashSet<int> methodsUnderSurveillance = new HashSet<int>();

        private static IEnumerable<MethodInfo> CollectMethods(Type type)
        {
            return TypeHelper.GetHierarchyMethods(type);
        }

        public IDispatcherProvider DispatcherProvider { get; set; }

        public void Intercept(IInvocation invocation)
        {
            if (methodsUnderSurveillance.Contains(invocation.Method.GetHashCode()))
            {
                if (this.DispatcherProvider == null)
                {
                    throw new InvalidOperationException("Can't check invocation context, because dispatcher provider wasn't supplied.");
                }

                // A provider whose DispatcherThread is null turns the check off, so the call
                // proceeds from any thread; otherwise the managed thread ids must match.
                if (DispatcherProvider.DispatcherThread != null
                    && Thread.CurrentThread.ManagedThreadId != DispatcherProvider.DispatcherThread.ManagedThreadId)
                {
                    string message = "Invocation of method "
                                     + invocation.InvocationTarget.GetType().FullName + "." + invocation.Method.Name
                                     + " is executing on a thread \""
                                     + Thread.CurrentThread.Name + "\":" + Thread.CurrentThread.ManagedThreadId
                                     + " instead of the thread \""
                                     + DispatcherProvider.DispatcherThread.Name + "\":"
                                     + DispatcherProvider.DispatcherThread.ManagedThreadId;
                    throw new InvalidOperationException(message);
                }
            }

            // Reached for untracked methods and for tracked ones on the right thread; when an
            // exception is thrown above, the target is never invoked.
            invocation.Proceed();
        }
    }
}
