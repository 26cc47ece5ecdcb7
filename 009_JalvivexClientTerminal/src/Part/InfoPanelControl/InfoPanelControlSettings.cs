/*
 * Stores Info Panel settings in two layers: a backend that keeps each raw value beside a flag
 * saying whether it was set, and a frontend that resolves each value. A read returns the backend
 * value if its flag is set, otherwise the parent's resolved value, otherwise a fixed default
 * (Shares for SizeUnits, false for ShowFractionalLots). A write stores the value and raises the
 * flag.
 */
using System;
using System.Linq.Expressions;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.InfoPanelControl
{
    /// <summary>
    /// Each HasValue flag is the only record that its paired value was set; the value field alone
    /// cannot tell an explicit default from an unset one.
    /// </summary>
    [FrontendSettingsType(typeof(InfoPanelControlSettings))]
    public class InfoPanelControlSettingsBackend : AbstractSettingsBackend, IInfoPanelControlSettingsBackend
    {
        protected SizeUnits sizeUnits;
        protected bool showFractionalLots;

        public SizeUnits SizeUnits
        {
            get { return sizeUnits; }
            set { sizeUnits = value; }
        }

        public bool SizeUnitsHasValue { get; set; }

        public bool ShowFractionalLots
        {
            get { return showFractionalLots; }
            set { showFractionalLots = value; }
        }

        public bool ShowFractionalLotsHasValue { get; set; }
    }

    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class InfoPanelControlSettings : AbstractSettings, IInfoPanelControlSettingsFrontend
    {
        private readonly InfoPanelControlSettingsBackend backend;
        private IInfoPanelControlSettingsFrontend parent;

        public InfoPanelControlSettings(InfoPanelControlSettingsBackend backend) : base(backend)
        {
            this.backend = backend;
        }

        public override ISettings Parent
        {
            get { return base.Parent; }
            // The type check runs before base.Parent is assigned, so a rejected value throws
            // InvalidOperationException and leaves both the base parent and the cached parent
            // unchanged.
            set
            {
                var frontendParent = value as IInfoPanelControlSettingsFrontend;
                if (frontendParent == null)
                    throw new InvalidOperationException("Parent for " + GetType().Name + " must implement IInfoPanelControlSettingsFrontend interface.");
                base.Parent = value;
                parent = value as IInfoPanelControlSettingsFrontend;
            }
        }

        public virtual SizeUnits SizeUnits
        {
            get
            {
                if (backend.SizeUnitsHasValue)
                    return backend.SizeUnits;
                if (parent != null)
                    return parent.SizeUnits;
                return SizeUnits.Shares;
            }
            set
            {
                backend.SizeUnits = value;
                backend.SizeUnitsHasValue = true;
            }
        }

        /// <summary>
        /// Example: with the flag unset and a parent resolving to true, this returns true; after
        /// setting false here it returns false whatever the parent holds. The setter never clears
        /// the flag.
        /// </summary>
        public virtual bool ShowFractionalLots
        {
            get
            {
                if (backend.ShowFractionalLotsHasValue)
                    return backend.ShowFractionalLots;
                return parent != null && parent.ShowFractionalLots;
            }
            set
            {
                backend.ShowFractionalLots = value;
                backend.ShowFractionalLotsHasValue = true;
            }
        }
    }
}
