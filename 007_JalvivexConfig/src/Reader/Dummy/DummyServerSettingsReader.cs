/*
 * Server settings held in memory and obtained only through CreateInstance, which returns a proxy
 * from InpcRollbackProxyCreator that InpcRollbackInterceptor intercepts.
 */
using System;
using Jalvivex.Config.Reader.Impl.Base;
using Jalvivex.Config.Reader.Impl.Inpc;
using Jalvivex.Config.Reader.Properties;
using Castle.Core;
using Newtonsoft.Json;
 
namespace Jalvivex.Config.Reader.Dummy
{
    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class DummyServerSettingsReader : ReaderBase, IServerSettingsReader
    {
        /// <summary>
        /// The class is abstract, so callers get the generated proxy subclass rather than a direct
        /// instance.
        /// </summary>
        public static DummyServerSettingsReader CreateInstance()
        {
            return InpcRollbackProxyCreator.Instance.Create<DummyServerSettingsReader>();
        }

        public virtual int ListenPort { get; set; }
        public virtual bool UseBigEndian { get; set; }
        public virtual Enums.OutgoingOverfullBehavior OverfullBehavior { get; set; }
        public virtual int MaxOutgoingQueueLength { get; set; }


        public virtual TimeSpan KickUnknownAfter
        {
            get => kickUnknownAfter;
            set => kickUnknownAfter = value;
        }

        /// <summary>
        /// Starts at one minute until a caller sets KickUnknownAfter.
        /// </summary>
        private TimeSpan kickUnknownAfter = TimeSpan.FromMinutes(1);
    }
}
