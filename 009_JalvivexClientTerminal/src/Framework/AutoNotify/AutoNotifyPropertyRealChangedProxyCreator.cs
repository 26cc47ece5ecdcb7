namespace Jalvivex.ClientTerminal.Framework.AutoNotify
{
    /// <summary>
    /// Creates class proxies whose virtual setters raise PropertyChanged only when the value changed.
    /// </summary>
    public class AutoNotifyPropertyRealChangedProxyCreator
    {
        public static readonly AutoNotifyPropertyRealChangedProxyCreator Instance = new AutoNotifyPropertyRealChangedProxyCreator();

        public T Create<T>(params object[] constructorArguments) where T : class
        {
            return (T)AutoNotifyUtils.PersistentProxyGenerator.CreateClassProxy(typeof(T), constructorArguments, new AutoNotifyPropertyRealChangedInterceptor());
        }
    }
}
