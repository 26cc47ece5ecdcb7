using System;
using System.Collections.Generic;
using System.Linq;
using Castle.Core;
using Castle.DynamicProxy;
using Jalvivex.ClientTerminal.Framework.AutoNotify;

namespace Jalvivex.ClientTerminal.Framework.Threading.Resolution
{
    /// <summary>
    /// Creates a class proxy of TObject whose constructor gets the UI and background context
    /// checkers first and the given arguments after them. The checkers and the interceptors named
    /// by the class's Interceptor attributes intercept its calls.
    /// </summary>
    public class ContextCheckingProxyCreator : ContextCheckingProxyCreatorBase
    {
        public static readonly ContextCheckingProxyCreator Instance = new ContextCheckingProxyCreator();

        public TObject Create<TObject, TUIInterface, TBackgroundInterface>(params object[] args)
            where TObject : class, TUIInterface, TBackgroundInterface
        {
            CheckInterfaces<TObject, TUIInterface, TBackgroundInterface>();
            var components = CreateComponents<TObject, TUIInterface, TBackgroundInterface>();
            var constructorArguments = new object[] { components.UIContextChecker, components.BackgroundContextChecker }.Concat(args).ToArray();
            return (TObject)AutoNotifyUtils.PersistentProxyGenerator.CreateClassProxy(typeof(TObject), components.InterfacesToIntercept,
                ProxyGenerationOptions.Default, constructorArguments, components.Interceptors);
        }

        private static ProxyComponents CreateComponents<TObject, TUIInterface, TBackgroundInterface>()
        {
            var uiContextChecker = new ContextCheckingInterceptor<TUIInterface>();
            var backgroundContextChecker = new ContextCheckingInterceptor<TBackgroundInterface>();
            var interceptors = new IInterceptor[] { uiContextChecker, backgroundContextChecker }
                .Concat(GetAttributeInterceptorTypes(typeof(TObject)).Select(type => (IInterceptor)Activator.CreateInstance(type))).ToArray();
            return new ProxyComponents(uiContextChecker, backgroundContextChecker, interceptors,
                new[] { typeof(TUIInterface), typeof(TBackgroundInterface) });
        }

        /// <summary>
        /// Interceptor types that the Castle Interceptor attributes of the class and its base classes name.
        /// </summary>
        internal static Type[] GetAttributeInterceptorTypes(Type type)
        {
            var types = new List<Type>();
            for (var current = type; current != null; current = current.BaseType)
                types.AddRange(current.GetCustomAttributesData().Where(a => a.AttributeType == typeof(InterceptorAttribute))
                    .Select(a => a.ConstructorArguments[0].Value).OfType<Type>());
            return types.Distinct().ToArray();
        }
    }
}
