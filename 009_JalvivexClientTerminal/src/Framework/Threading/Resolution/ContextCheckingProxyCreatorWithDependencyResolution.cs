using System.Collections;
using System.Linq;
using Castle.DynamicProxy;
using Jalvivex.ClientTerminal.Framework.Resolver;

namespace Jalvivex.ClientTerminal.Framework.Threading.Resolution
{
    /// <summary>
    /// Resolves TObject as a class proxy through ObjectResolver: the given arguments fill the
    /// constructor parameters they fit, in order, and the container supplies the rest. The context
    /// checkers are resolved per thread, so the object gets the same ones through
    /// ContextResolutionUtil.
    /// </summary>
    public class ContextCheckingProxyCreatorWithDependencyResolution : ContextCheckingProxyCreatorBase
    {
        public static readonly ContextCheckingProxyCreatorWithDependencyResolution Instance = new ContextCheckingProxyCreatorWithDependencyResolution();

        public TObject Create<TObject, TUIInterface, TBackgroundInterface>(params object[] args)
            where TObject : class, TUIInterface, TBackgroundInterface
        {
            CheckInterfaces<TObject, TUIInterface, TBackgroundInterface>();
            var parameters = new Hashtable();
            var constructorParameters = typeof(TObject).GetConstructors().OrderByDescending(c => c.GetParameters().Length).First().GetParameters();
            // A dictionary passes named values; a null leaves its parameter to the container.
            foreach (var arg in args)
                if (arg is IDictionary named)
                    foreach (DictionaryEntry entry in named)
                        parameters[entry.Key] = entry.Value;
                else if (arg != null)
                    parameters[constructorParameters.First(p => !parameters.ContainsKey(p.Name) && p.ParameterType.IsInstanceOfType(arg)).Name] = arg;

            // The container itself adds the interceptors that the class's Interceptor attributes name.
            var interceptorTypes = new[] { typeof(ContextCheckingInterceptor<TUIInterface>), typeof(ContextCheckingInterceptor<TBackgroundInterface>) };
            return ObjectResolver.Instance.ResolveViewModelClassProxy<TObject>(new[] { typeof(TUIInterface), typeof(TBackgroundInterface) },
                new AllMethodsHook(), parameters, interceptorTypes);
        }
    }
}
