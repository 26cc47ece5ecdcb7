/*
 * Settings object for the trader parameters edit form, built on the window-presenter settings over
 * a backend store. Its Parent setter accepts only parents that implement the same frontend
 * interface, and it keeps a typed reference to the parent alongside the base one.
 */
namespace Jalvivex.ClientTerminal.Part.TraderParametersEditForm
{
    using Jalvivex.ClientTerminal.Framework.Manager.Restrictions;
    using Jalvivex.ClientTerminal.Framework.Settings;
    using Jalvivex.ClientTerminal.Framework.Settings.Library;
    using Jalvivex.Common;
    using Jalvivex.Config.Reader.Impl.Inpc;
    using Castle.Core;
    using System;

    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class TraderParametersEditFormSettings : WindowPresenterSettings, ITraderParametersEditFormSettings,
        ITraderParametersEditFormSettingsFrontend
    {
        private readonly TraderParametersEditFormSettingsBackend backend;

        /// <summary>
        /// Typed copy of Parent, assigned only in the Parent setter.
        /// </summary>
        private ITraderParametersEditFormSettingsFrontend parent;

        public TraderParametersEditFormSettings(TraderParametersEditFormSettingsBackend backend)
            : base(backend)
        {
            this.backend = backend;
        }

        public override ISettings Parent
        {
            get { return base.Parent; }
            set
            {
                // Any value that does not implement the frontend interface throws, and that
                // includes null, since a null reference fails the is test. The base Parent is left
                // unchanged in that case.
                if (!(value is ITraderParametersEditFormSettingsFrontend))
                {
                    throw new InvalidOperationException("Parent for " + GetType().Name +
                        " must implement ITraderParametersEditFormSettingsFrontend interface.");
                }
                base.Parent = value;
                this.parent = value as ITraderParametersEditFormSettingsFrontend;
            }
        }
    }
}
