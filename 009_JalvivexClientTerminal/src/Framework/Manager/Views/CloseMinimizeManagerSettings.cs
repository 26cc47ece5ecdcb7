using System;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Wpf.Themes;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views
{
    /// <summary>
    /// Raw stored values. Each value has a HasValue flag, and false means the frontend takes that
    /// value from its parent.
    /// </summary>
    [FrontendSettingsType(typeof(CloseMinimizeManagerSettings))]
    public class CloseMinimizeManagerSettingsBackend : AbstractSettingsBackend, ICloseMinimizeManagerSettingsBackend
    {
        public bool MinimizeAllWindows { get; set; }
        public bool MinimizeAllWindowsHasValue { get; set; }

        public bool BringUpAllWindowsOnActivation { get; set; }
        public bool BringUpAllWindowsOnActivationHasValue { get; set; }

        public bool SnapWindowsToGrid { get; set; }
        public bool SnapWindowsToGridHasValue { get; set; }

        public bool SnapGridStrict { get; set; }
        public bool SnapGridStrictHasValue { get; set; }

        public bool AlwaysSendLastSingleButtonClicks { get; set; }
        public bool AlwaysSendLastSingleButtonClicksHasValue { get; set; }

        public bool ResendUnhandledDoubleClicksAsSingle { get; set; }
        public bool ResendUnhandledDoubleClicksAsSingleHasValue { get; set; }

        public bool MoveWindowsWithMouse { get; set; }
        public bool MoveWindowsWithMouseHasValue { get; set; }

        public bool OpenWindowsOnTheSameScreenAsParent { get; set; }
        public bool OpenWindowsOnTheSameScreenAsParentHasValue { get; set; }

        public ModifierKeys GridStickingIgnoreModifiers { get; set; }
        public bool GridStickingIgnoreModifiersHasValue { get; set; }

        public ModifierKeys WindowMouseMovingModifiers { get; set; }
        public bool WindowMouseMovingModifiersHasValue { get; set; }

        public int SnapGridWidth { get; set; }
        public bool SnapGridWidthHasValue { get; set; }

        public int SnapGridHeight { get; set; }
        public bool SnapGridHeightHasValue { get; set; }

        public JalvivexTheme CurrentTheme { get; set; }
        public bool CurrentThemeHasValue { get; set; }
    }

    /// <summary>
    /// Each value not set at this level comes from the parent; with no parent the backend's value
    /// is used.
    /// </summary>
    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class CloseMinimizeManagerSettings : AbstractSettings, ICloseMinimizeManagerSettings
    {
        private readonly CloseMinimizeManagerSettingsBackend backend;
        /// <summary>
        /// Typed copy of base.Parent, kept in step by the Parent setter.
        /// </summary>
        private CloseMinimizeManagerSettings parent;

        public CloseMinimizeManagerSettings(CloseMinimizeManagerSettingsBackend backend) : base(backend)
        {
            this.backend = backend;
        }

        public override ISettings Parent
        {
            get { return base.Parent; }
            set
            {
                // Any other type throws, null included, so a parent cannot be cleared once set.
                // base.Parent is assigned first, so a throwing base setter leaves this field
                // unchanged.
                if (!(value is CloseMinimizeManagerSettings))
                    throw new InvalidOperationException("Parent for " + GetType().Name + " must be " + typeof(CloseMinimizeManagerSettings).Name + ".");
                base.Parent = value;
                parent = (CloseMinimizeManagerSettings)value;
            }
        }

        public virtual bool MinimizeAllWindows
        {
            // Parsed as (HasValue || parent == null) ? own value : parent's value. The parent
            // resolves the same way, so the lookup walks up the chain until a level has the value
            // or there is no parent. Every property below follows this rule.
            get { return backend.MinimizeAllWindowsHasValue || parent == null ? backend.MinimizeAllWindows : parent.MinimizeAllWindows; }
            // Setting marks the value as this level's own, so it stops following the parent.
            // Nothing shown here clears the flag again.
            set { backend.MinimizeAllWindows = value; backend.MinimizeAllWindowsHasValue = true; }
        }

        public virtual bool BringUpAllWindowsOnActivation
        {
            get { return backend.BringUpAllWindowsOnActivationHasValue || parent == null ? backend.BringUpAllWindowsOnActivation : parent.BringUpAllWindowsOnActivation; }
            set { backend.BringUpAllWindowsOnActivation = value; backend.BringUpAllWindowsOnActivationHasValue = true; }
        }

        public virtual bool SnapWindowsToGrid
        {
            get { return backend.SnapWindowsToGridHasValue || parent == null ? backend.SnapWindowsToGrid : parent.SnapWindowsToGrid; }
            set { backend.SnapWindowsToGrid = value; backend.SnapWindowsToGridHasValue = true; }
        }

        public virtual bool SnapGridStrict
        {
            get { return backend.SnapGridStrictHasValue || parent == null ? backend.SnapGridStrict : parent.SnapGridStrict; }
            set { backend.SnapGridStrict = value; backend.SnapGridStrictHasValue = true; }
        }

        public virtual bool AlwaysSendLastSingleButtonClicks
        {
            get { return backend.AlwaysSendLastSingleButtonClicksHasValue || parent == null ? backend.AlwaysSendLastSingleButtonClicks : parent.AlwaysSendLastSingleButtonClicks; }
            set { backend.AlwaysSendLastSingleButtonClicks = value; backend.AlwaysSendLastSingleButtonClicksHasValue = true; }
        }

        public virtual bool ResendUnhandledDoubleClicksAsSingle
        {
            get { return backend.ResendUnhandledDoubleClicksAsSingleHasValue || parent == null ? backend.ResendUnhandledDoubleClicksAsSingle : parent.ResendUnhandledDoubleClicksAsSingle; }
            set { backend.ResendUnhandledDoubleClicksAsSingle = value; backend.ResendUnhandledDoubleClicksAsSingleHasValue = true; }
        }

        public virtual bool MoveWindowsWithMouse
        {
            get { return backend.MoveWindowsWithMouseHasValue || parent == null ? backend.MoveWindowsWithMouse : parent.MoveWindowsWithMouse; }
            set { backend.MoveWindowsWithMouse = value; backend.MoveWindowsWithMouseHasValue = true; }
        }

        public virtual bool OpenWindowsOnTheSameScreenAsParent
        {
            get { return backend.OpenWindowsOnTheSameScreenAsParentHasValue || parent == null ? backend.OpenWindowsOnTheSameScreenAsParent : parent.OpenWindowsOnTheSameScreenAsParent; }
            set { backend.OpenWindowsOnTheSameScreenAsParent = value; backend.OpenWindowsOnTheSameScreenAsParentHasValue = true; }
        }

        public virtual ModifierKeys GridStickingIgnoreModifiers
        {
            get { return backend.GridStickingIgnoreModifiersHasValue || parent == null ? backend.GridStickingIgnoreModifiers : parent.GridStickingIgnoreModifiers; }
            set { backend.GridStickingIgnoreModifiers = value; backend.GridStickingIgnoreModifiersHasValue = true; }
        }

        public virtual ModifierKeys WindowMouseMovingModifiers
        {
            get { return backend.WindowMouseMovingModifiersHasValue || parent == null ? backend.WindowMouseMovingModifiers : parent.WindowMouseMovingModifiers; }
            set { backend.WindowMouseMovingModifiers = value; backend.WindowMouseMovingModifiersHasValue = true; }
        }

        public virtual int SnapGridWidth
        {
            get { return backend.SnapGridWidthHasValue || parent == null ? backend.SnapGridWidth : parent.SnapGridWidth; }
            set { backend.SnapGridWidth = value; backend.SnapGridWidthHasValue = true; }
        }

        public virtual int SnapGridHeight
        {
            get { return backend.SnapGridHeightHasValue || parent == null ? backend.SnapGridHeight : parent.SnapGridHeight; }
            set { backend.SnapGridHeight = value; backend.SnapGridHeightHasValue = true; }
        }

        public virtual JalvivexTheme CurrentTheme
        {
            get { return backend.CurrentThemeHasValue || parent == null ? backend.CurrentTheme : parent.CurrentTheme; }
            set { backend.CurrentTheme = value; backend.CurrentThemeHasValue = true; }
        }
    }
}
