/*
 * Front-end view of the bid/ask control settings. Values are stored in a backend, and anything not
 * set locally falls back to a parent frontend.
 */
namespace Jalvivex.ClientTerminal.Part.BidAskControl
{
    using System;

    using Castle.Core;

    using Jalvivex.ClientTerminal.Framework.Settings;

    using Jalvivex.Config.Reader.Impl.Inpc;

     [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class BidAskControlSettings : AbstractSettings, IBidAskControlSettingsFrontend
    {
        private readonly BidAskControlSettingsBackend backend;
        private IBidAskControlSettingsFrontend parent;

        public BidAskControlSettings(BidAskControlSettingsBackend backend)
            : base(backend)
        {
            this.backend = backend;
        }

        public override ISettings Parent
        {
            get
            {
                return base.Parent;
            }

            set
            {
                // Any parent that is not an IBidAskControlSettingsFrontend, including null, is
                // rejected, so the typed parent field is set whenever a parent is accepted.
                if (!(value is IBidAskControlSettingsFrontend))
                {
                    throw new InvalidOperationException("Parent for " + this.GetType().Name + " must implement IBidAskControlSettingsFrontend interface.");
                }

                base.Parent = value;
                parent = value as IBidAskControlSettingsFrontend;
            }
        }

        public virtual bool ShowLotPrices 
        {
            get
            {
                // Resolution order is the backend's own value if one was set, then the parent's
                // value, then false. For example, with no local value and a parent set to true,
                // this returns true.
                return backend.ShowLotPricesHasValue
                    ? backend.ShowLotPrices
                    : (this.parent != null
                        ? this.parent.ShowLotPrices
                        : false);
            }
            set
            {
                backend.ShowLotPrices = value;
                // Setting HasValue makes this level override the parent from now on, even when the
                // stored value is false.
                backend.ShowLotPricesHasValue = true;
            }
        }
    }
}
