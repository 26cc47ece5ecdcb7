using Jalvivex.ClientTerminal.Framework.AutoNotify;

namespace Jalvivex.ClientTerminal.Framework.Threading.Resolution
{
    /// <summary>
    /// Creates a TInterface proxy over the target whose calls run on the given dispatcher, each in
    /// the mode and priority its interface method's attributes ask for.
    /// </summary>
    public class DispatcherResolvingProxyCreator
    {
        public static readonly DispatcherResolvingProxyCreator Instance = new DispatcherResolvingProxyCreator();

        public TInterface Create<TInterface>(TInterface target, IDispatcherProvider dispatcher) where TInterface : class
        {
            return AutoNotifyUtils.PersistentProxyGenerator.CreateInterfaceProxyWithTarget(target,
                new DispatcherResolvingInterceptor(dispatcher, typeof(TInterface)));
        }
    }
}
