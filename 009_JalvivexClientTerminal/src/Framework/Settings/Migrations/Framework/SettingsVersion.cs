/*
 * Settings frontend for the stored file version. Parent may only be another
 * ISettingsVersionFrontend. CurrentVersion resolves through a chain: the backend's own value if it
 * has been set, otherwise the parent's CurrentVersion, otherwise 1. Setting CurrentVersion stores
 * the value and marks it as set, so from then on it overrides the parent.
 */
using System;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations.Framework
{
    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class SettingsVersion : AbstractSettings, ISettingsVersionFrontend
    {
        private readonly SettingsVersionBackend backend;
        private ISettingsVersionFrontend parent;

        public SettingsVersion(SettingsVersionBackend backend) : base(backend)
        {
            this.backend = backend;
        }

        public override ISettings Parent
        {
            get { return base.Parent; }
            set
            {
                // A null value also fails this check and throws.
                if (!(value is ISettingsVersionFrontend))
                {
                    throw new InvalidOperationException("Parent for " + GetType().Name + " must implement ISettingsVersionFrontend interface.");
                }
                base.Parent = value;
                this.parent = value as ISettingsVersionFrontend;
            }
        }

        public virtual long CurrentVersion
        {
            get
            {
                if (backend.CurrentVersionHasValue)
                {
                    return backend.CurrentVersion;
                }
                if (parent != null)
                {
                    return parent.CurrentVersion;
                }
                // This matches the backend's default, so a chain where nothing is set reads 1.
                return 1;
            }
            set
            {
                backend.CurrentVersion = value;
                backend.CurrentVersionHasValue = true;
            }
        }
    }
}
