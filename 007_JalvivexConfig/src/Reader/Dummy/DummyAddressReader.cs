using Jalvivex.Config.Reader.Impl.Base;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.Config.Reader.Dummy
{
    /// <summary>
    /// Address settings held in memory; like DummyServerSettingsReader, made only through its proxy.
    /// </summary>
    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class DummyAddressReader : ReaderBase, IDataFeedAddressConfig
    {
        public static DummyAddressReader CreateInstance()
        {
            return InpcRollbackProxyCreator.Instance.Create<DummyAddressReader>();
        }

        public virtual string Host { get; set; }
        public virtual int Port { get; set; }
        public virtual bool UseBigEndian { get; set; }
    }
}
