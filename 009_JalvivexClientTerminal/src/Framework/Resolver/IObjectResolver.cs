/*
 * Resolves objects by type, and builds Castle DynamicProxy class proxies for view models from
 * given interfaces, hook, parameters and interceptor types.
 */
using System;
using System.Collections;
using Castle.DynamicProxy;

namespace Jalvivex.ClientTerminal.Framework.Resolver {
    public interface IObjectResolver {
        T Resolve<T>();
        TObject ResolveViewModelClassProxy<TObject>(Type[] interfacesToIntercept, IProxyGenerationHook generationHook, IDictionary parameters, Type[] interceptorTypes) where TObject: class;
    }
}
