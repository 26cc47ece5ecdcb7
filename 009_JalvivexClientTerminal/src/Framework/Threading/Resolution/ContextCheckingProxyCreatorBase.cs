/*
 * Supports building thread-checking proxies. ProxyComponents bundles the two context checkers, the
 * interceptor chain and the interfaces to proxy, and CheckInterfaces verifies up front that a
 * class can be intercepted through both its UI-side and its background-side interface. The file
 * also defines two marker attributes, one carrying a WPF DispatcherPriority and one marked
 * obsolete.
 */
using System;
using System.Reflection;

using Castle.DynamicProxy;

using Jalvivex.Common.Utils;
using NLog;

namespace Jalvivex.ClientTerminal.Framework.Threading.Resolution
{
    public class ContextCheckingProxyCreatorBase
    {
        /// <summary>
        /// Read-only holder; the arrays are stored and returned as the same references, so changes
        /// a caller makes through them are seen by every reader.
        /// </summary>
        protected class ProxyComponents
        {
            private readonly IContextCheckingInterceptor uiContextChecker;

            private readonly IContextCheckingInterceptor backgroundContextChecker;

            private readonly IInterceptor[] interceptors;

            private readonly Type[] interfacesToIntercept;

            public ProxyComponents(IContextCheckingInterceptor uiContextChecker,
                                   IContextCheckingInterceptor backgroundContextChecker,
                                   IInterceptor[] interceptors,
                                   Type[] interfacesToIntercept)
            {
                this.uiContextChecker = uiContextChecker;
                this.backgroundContextChecker = backgroundContextChecker;
                this.interceptors = interceptors;
                this.interfacesToIntercept = interfacesToIntercept;
            }

            public IContextCheckingInterceptor UIContextChecker
            {
                get { return uiContextChecker; }
            }

            public IContextCheckingInterceptor BackgroundContextChecker
            {
                get { return backgroundContextChecker; }
            }

            public IInterceptor[] Interceptors
            {
                get { return interceptors; }
            }

            public Type[] InterfacesToIntercept
            {
                get { return interfacesToIntercept; }
            }
        }

        /// <summary>
        /// Checks that <typeparamref name="TObject"/> can be safely proxied to be thread-safe.
        /// <remarks>
        /// This method checks two things:
        /// - that <typeparamref name="TObject"/> inherits from TUIInterface and
        /// TBackgroundInterface (to decorate method behaviour with context checking)
        /// - all public methods in <typeparamref name="TObject"/> from TUIInterface and
        /// TBackgroundInterface interfaces are virtual (to be properly intercepted by dynamic proxy)
        /// </remarks>
        /// </summary>
        protected void CheckInterfaces<TObject, TUIInterface, TBackgroundInterface>()
            where TObject : class, TUIInterface, TBackgroundInterface
        {
            // The UI interface is checked first; the first offending method in either interface
            // throws and ends the check.
            CheckProperImplementation<TUIInterface, TObject>();
            CheckProperImplementation<TBackgroundInterface, TObject>();
        }

        private static void CheckProperImplementation<TInterface, TImplementation>()
            where TImplementation : TInterface
        {
            Type interfaceType = typeof(TInterface);
            Type implementationType = typeof(TImplementation);

            foreach (MethodInfo method in TypeHelper.GetHierarchyMethods(interfaceType))
            {
                MethodInfo implementationMethod = GetImplementationMethod(method, implementationType);
                bool isPublic = implementationMethod.IsPublic;
                // A public method that implements an interface without the virtual keyword is
                // emitted by the CLR as virtual and final, so requiring !IsFinal is what catches
                // it: a plain public void Refresh() fails here, while public virtual void
                // Refresh() passes.
                bool isVirtual = implementationMethod.IsVirtual && !implementationMethod.IsFinal;
                // Non-public targets, such as explicit interface implementations, which are
                // private, are not held to this rule.
                if (isPublic && !isVirtual)
                {
                    throw new InvalidOperationException("Method " + implementationMethod.DeclaringType + "." 
                                                        + implementationMethod.Name + " must be declared as virtual "
                                                        + "to be intercepted by a proxy of type " + interfaceType.FullName);
                }
            }
        }

        private static MethodInfo GetImplementationMethod(MethodInfo interfaceMethod, Type implementationType)
        {
            // The map is built for the method's declaring interface, which may be a base interface
            // of TInterface, because GetInterfaceMap pairs only the methods of the one interface
            // it is given.
            InterfaceMapping map = implementationType.GetInterfaceMap(interfaceMethod.DeclaringType);
            int index = Array.IndexOf(map.InterfaceMethods, interfaceMethod);
            // InterfaceMethods and TargetMethods are parallel arrays; if the method is not found,
            // IndexOf gives -1 and this indexing throws.
            return map.TargetMethods[index];
        }
    }

    public class PriorityAttribute : Attribute
    {
        private readonly System.Windows.Threading.DispatcherPriority priority;

        public PriorityAttribute(System.Windows.Threading.DispatcherPriority priority)
        {
            this.priority = priority;
        }

        public System.Windows.Threading.DispatcherPriority Priority
        {
            get { return priority; }
        }
    }

    /// <summary>
    /// Empty marker attribute; the only behavior shown for it is the compiler warning raised
    /// wherever it is applied.
    /// </summary>
    [Obsolete("Using this invocation type may lead to out-of-order action execution.")]
    public class AsyncWhenRequiredAttribute : Attribute
    {
        public AsyncWhenRequiredAttribute()
        {
        }
    }
}
