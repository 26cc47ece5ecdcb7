namespace Jalvivex.ClientTerminal.Framework.AutoNotify
{
    /// <summary>
    /// Creates class proxies whose virtual setters raise PropertyChanged after each set.
    /// </summary>
    public class AutoNotifyPropertyChangedProxyCreator
    {
        public static readonly AutoNotifyPropertyChangedProxyCreator Instance = new AutoNotifyPropertyChangedProxyCreator();

        public T Create<T>(params object[] constructorArguments) where T : class
        {
            return (T)AutoNotifyUtils.PersistentProxyGenerator.CreateClassProxy(typeof(T), constructorArguments, new AutoNotifyPropertyChangedInterceptor());
        }
    }
}
