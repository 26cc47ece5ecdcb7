/*
 * Stores the link manager's list of link groups. The backend holds five default color groups plus
 * a flag for whether the list has a value, and the frontend wraps that list in a binding-list
 * wrapper that can chain to a parent's list. The installer supplies these defaults for the
 * "Linkage" persist id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq.Expressions;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Framework.Linkage
{
    /// <summary>
    /// Names LinkManagerSettings as the frontend type for this backend.
    /// </summary>
    [FrontendSettingsType(typeof(LinkManagerSettings))]
    public class LinkManagerSettingsBackend :
        AbstractSettingsBackend, ILinkManagerSettingsBackend
    {
        /// <summary>
        /// Each default group starts with an empty item list and its own color, with a color name
        /// as its LinkId.
        /// </summary>
        protected List<LinkGroupSettings> linkGroups = new List<LinkGroupSettings>
        {
            new LinkGroupSettings
            {
                LinkId = "BLUE",
                Items = new ObservableCollection<string>(),
                LinkColor = Color.FromArgb(0, 135, 191)
            },
            new LinkGroupSettings
            {
                LinkId = "RED",
                Items = new ObservableCollection<string>(),
                LinkColor = Color.FromArgb(206, 0, 0)
            },
            new LinkGroupSettings
            {
                LinkId = "GREEN",
                Items = new ObservableCollection<string>(),
                LinkColor = Color.FromArgb(0, 187, 139)
            },
            new LinkGroupSettings
            {
                LinkId = "CYAN",
                Items = new ObservableCollection<string>(),
                LinkColor = Color.FromArgb(62, 0, 243)
            },
            new LinkGroupSettings
            {
                LinkId = "YELLOW",
                Items = new ObservableCollection<string>(),
                LinkColor = Color.FromArgb(249, 161, 0)
            },
        };

        #region ILinkManagerSettingsBackend implementation

        public List<LinkGroupSettings> LinkGroups
        {
            get { return linkGroups; }
            set { linkGroups = value; }
        }

        /// <summary>
        /// The frontend's wrapper is given a getter and a setter for this flag, so the wrapper
        /// reads and writes it.
        /// </summary>
        public bool LinkGroupsHasValue { get; set; }

        #endregion
    }

    /// <summary>
    /// Castle's Interceptor attribute assigns InpcRollbackInterceptor to this abstract class, so
    /// instances come from a proxy that applies it.
    /// </summary>
    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class LinkManagerSettings :
        AbstractSettings, ILinkManagerSettingsFrontend
    {
        private readonly LinkManagerSettingsBackend backend;
        private SettingsBindingListCollectionWrapper<LinkGroupSettings> linkGroups;
        private ILinkManagerSettingsFrontend parent;

        public LinkManagerSettings(LinkManagerSettingsBackend backend)
            : base(backend)
        {
            this.backend = backend;

            // With a null LinkGroups list no wrapper is built, and setting Parent later links no
            // group list.
            if (backend.LinkGroups != null)
                this.linkGroups = new SettingsBindingListCollectionWrapper<LinkGroupSettings>(
                    backend.LinkGroups, () => backend.LinkGroupsHasValue, b => backend.LinkGroupsHasValue = b, this);
        }

        public override ISettings Parent
        {
            get { return base.Parent; }
            // The type check runs before base.Parent is assigned, so a wrong or null parent throws
            // and leaves the old parent in place; on success, the wrapper's parent becomes the
            // parent's LinkGroups.
            set
            {
                if (!(value is ILinkManagerSettingsFrontend))
                    throw new InvalidOperationException("Parent for " + GetType().Name +
                        " must implement ILinkManagerSettingsFrontend interface.");

                base.Parent = value;
                this.parent = value as ILinkManagerSettingsFrontend;

                if (linkGroups != null)
                    linkGroups.Parent = parent.LinkGroups;
            }
        }

        #region ILinkManagerSettingsFrontend implementation

        public virtual ISettingsBindingList<LinkGroupSettings> LinkGroups
        {
            get { return linkGroups; }
        }

        #endregion
    }

    public class LinkManagerSettingsInstaller : ISettingsInstaller
    {
        #region ISettingsInstaller implementation

        /// <summary>
        /// Only the "Linkage" persist id gets defaults: a fresh backend with the five default
        /// groups, turned into settings by WrapBackend; any other id returns null.
        /// </summary>
        public ISettings GetHardcodedDefaults(string persistId, Type windowType)
        {
            if (persistId == "Linkage")
                return new LinkManagerSettingsBackend
                {
                    PersistId = persistId,
                }.WrapBackend();
            return null;
        }

        #endregion
    }
}
