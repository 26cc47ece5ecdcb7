/*
 * Castle Windsor implementation of IObjectResolver that registers itself as the global
 * ObjectResolver instance on construction and removes itself on Dispose, so only one can be alive
 * at a time. Resolve passes straight to the container. ResolveViewModelClassProxy registers a
 * class-proxy component for a type on first use, then resolves a new transient instance with the
 * given constructor arguments. The default container uses a proxy factory built on
 * AutoNotifyUtils.PersistentProxyGenerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Castle.Core;
using Castle.Core.Internal;
using Castle.DynamicProxy;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Castle.Windsor.Proxy;

namespace Jalvivex.ClientTerminal.Framework.Resolver
{
    public class WindsorObjectResolver : IObjectResolver, IDisposable
    {
        private readonly IWindsorContainer container;
        private readonly object classProxyRegistrationSync = new object();
        private readonly HashSet<Type> registeredClassProxies = new HashSet<Type>();
        private readonly HashSet<Type> registeredInterceptorClasses = new HashSet<Type>();

        public WindsorObjectResolver()
            : this(CreateDefaultContainer())
        {

        }

        public WindsorObjectResolver(IWindsorContainer container)
        {
            this.container = container;
            // A second resolver created before the first is disposed throws here.
            ObjectResolver.RegisterInstance(this);
        }

        public void Dispose()
        {
            // Unregistering throws if the global slot holds a different resolver, and in that case
            // the container is not disposed.
            ObjectResolver.UnregisterInstance(this);
            container.Dispose();
        }

        private static IWindsorContainer CreateDefaultContainer()
        {
            var container = new WindsorContainer();
            container.Kernel.ProxyFactory = new DefaultProxyFactory(AutoNotifyUtils.PersistentProxyGenerator);
            return container;
        }

        public TObject ResolveViewModelClassProxy<TObject>(Type[] interfacesToIntercept, IProxyGenerationHook generationHook, IDictionary parameters, Type[] interceptorTypes)
            where TObject : class
        {
            Type type = typeof(TObject);

            lock (this.classProxyRegistrationSync)
            {
                // Registration happens only the first time a type is seen. Later calls for the
                // same type reuse it, so their interfacesToIntercept, generationHook and
                // interceptorTypes are not applied again.
                if (this.registeredClassProxies.Add(type))
                {
                    if (type.GetConstructors().Length == 0)
                    {
                        throw new InvalidOperationException(string.Format("{0} has no public constructors", type.FullName));
                    }

                    var interceptorReferences = new InterceptorReference[interceptorTypes.Length];
                    for (int i = 0; i < interceptorTypes.Length; i++)
                    {
                        interceptorReferences[i] = RegisterInterceptorType(interceptorTypes[i]);
                    }

                    this.container.Register(
                        Component.For<TObject>().Interceptors(interceptorReferences).Anywhere
                            .Proxy.AdditionalInterfaces(interfacesToIntercept)
                            .Proxy.Hook(generationHook)
                            .LifestyleTransient());
                }
            }

            // Resolution runs outside the lock. Each parameters entry becomes a named constructor
            // argument, and the transient lifestyle yields a new object on every call.
            var arguments = new Arguments();
            foreach (DictionaryEntry parameter in parameters)
                arguments.Add(parameter.Key, parameter.Value);
            return this.container.Resolve<TObject>(arguments);
        }

        private InterceptorReference RegisterInterceptorType(Type interceptorType)
        {
            // Each interceptor type is handled once, under the caller's lock. It gets a per-thread
            // registration only when the container has no handler assignable to it yet, so an
            // existing registration is kept.
            if (registeredInterceptorClasses.Add(interceptorType))
            {
                if (container.Kernel.GetAssignableHandlers(interceptorType).Length == 0)
                {
                    container.Register(
                        Component.For(interceptorType).LifestylePerThread()
                    );
                }
            }

            return InterceptorReference.ForType(interceptorType);
        }

        public IWindsorContainer Container => container;

        public T Resolve<T>()
        {
            return this.container.Resolve<T>();
        }
    }
}
