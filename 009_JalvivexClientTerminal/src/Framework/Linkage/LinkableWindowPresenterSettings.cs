/*
 * Window settings that add a link id and a link colour, each resolved in layers. A getter returns
 * the backend's stored value when its has-value flag is set, otherwise the parent settings' value,
 * otherwise null or the default colour. The Parent setter checks the type and keeps a typed copy,
 * so the getters can defer to the parent without casting.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Framework.Linkage
{
    /// <summary>
    /// Adds link id to WindowPresenterSettings
    /// </summary>
    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class LinkableWindowPresenterSettings : WindowPresenterSettings, ILinkableWindowPresenterSettingsFrontend
    {
        /// <summary>
        /// Holds the stored values and their has-value flags, which the getters check first.
        /// </summary>
        private readonly LinkableWindowPresenterSettingsBackend backend;

        public LinkableWindowPresenterSettings(LinkableWindowPresenterSettingsBackend backend) : base(backend)
        {
            this.backend = backend;
        }

        /// <summary>
        /// Typed copy of Parent, kept only by the Parent setter; it stays null until a parent is
        /// assigned.
        /// </summary>
        private ILinkableWindowPresenterSettingsFrontend parent;

        public override ISettings Parent
        {
            get => base.Parent;
            set
            {
                // Null also fails this check, so assigning null throws and leaves both base.Parent
                // and the cached copy unchanged.
                if (!(value is ILinkableWindowPresenterSettingsFrontend))
                {
                    throw new InvalidOperationException("Parent for " + GetType().Name + " must implement ILinkableWindowPresenterSettingsFrontend interface.");
                }

                base.Parent = value;
                parent = value as ILinkableWindowPresenterSettingsFrontend;
            }
        }

        public virtual string LinkId   
        {
            get
            {
                if (backend.LinkIdHasValue) 
                {
                    return backend.LinkId;
                }

                if (parent != null)
                {
                    return parent.LinkId;
                }

                return null;
            }
            set
            {
                // Any assignment marks the value as stored, null included, so setting null hides
                // the parent's link id instead of inheriting it.
                backend.LinkId = value;
                backend.LinkIdHasValue = true;
            }
        }

        public virtual StorableColor LinkColor
        {
            get
            {
                if (backend.LinkColorHasValue)
                {
                    return backend.LinkColor;
                }

                if (parent!=null)
                {
                    return parent.LinkColor;
                }

                // With no stored value and no parent, the colour is default(StorableColor).
                return default(StorableColor);
            }
            set
            {
                backend.LinkColor = value;
                backend.LinkColorHasValue = true;
            }
        }
    }
}
