/*
 * Messages window settings with per-value inheritance. The backend stores raw values for the
 * current conversation and the filter, each with a flag saying whether it was set explicitly. The
 * frontend reads the backend value when its flag is set, otherwise asks its parent, and otherwise
 * falls back to an empty string. Any assignment through the frontend stores the value and sets its
 * flag, so from then on that level overrides its parent.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Config.Reader.Impl.Inpc;
using Jalvivex.Common.Utils;
using Castle.Core;
using Jalvivex.ClientTerminal.Part.MessagesControl;

namespace Jalvivex.ClientTerminal.Part.MessagesForm
{
    [FrontendSettingsType(typeof (MessagesFormSettings))]
    public class MessagesFormSettingsBackend : WindowPresenterSettingsBackend, IMessagesFormSettingsBackend
    {
        /// <summary>
        /// Both stored values start empty, but a false HasValue flag, not emptiness, is what marks
        /// them as unset.
        /// </summary>
        protected String currentConversation = String.Empty;
        protected String filter = String.Empty;

        public MessagesFormSettingsBackend()
        {
            
        }

        public String CurrentConversation
        {
            get { return currentConversation; }
            set { currentConversation = value; }
        }

        /// <summary>
        /// True only when this level holds its own CurrentConversation; otherwise the frontend asks
        /// the parent.
        /// </summary>
        public Boolean CurrentConversationHasValue { get; set; }

        public string Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        public Boolean FilterHasValue { get; set; }
    }

    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class MessagesFormSettings : WindowPresenterSettings, IMessagesFormSettingsFrontend, IMessagesFormSettings
    {
        private readonly MessagesFormSettingsBackend backend;
        private IMessagesFormSettingsFrontend parent;

        public MessagesFormSettings(MessagesFormSettingsBackend backend) : base(backend)
        {
            this.backend = backend;
        }

        public override ISettings Parent
        {
            get { return base.Parent; }

            set
            {
                // Rejects any parent, including null, that lacks the frontend interface, so
                // inherited lookups can always call parent.CurrentConversation and parent.Filter.
                if ((value is IMessagesFormSettingsFrontend) == false)
                {
                    throw new InvalidOperationException("Parent for " + GetType().Name + " must implement IMessagesFormSettingsFrontend interface.");
                }

                base.Parent = value;
                // Typed copy of the parent kept so the getters below can read inherited values
                // without casting.
                this.parent = value as IMessagesFormSettingsFrontend;
            }
        }

        public virtual String CurrentConversation
        {
            get
            {
                // Lookup order is own value, then parent, then empty: with no flag set here and a
                // parent holding "general", this returns "general".
                if (backend.CurrentConversationHasValue)
                {
                    return backend.CurrentConversation;
                }

                if (parent != null)
                {
                    return parent.CurrentConversation;
                }

                return String.Empty;
            }

            set
            {
                // Assigning an empty string still sets the flag, which hides the parent's value
                // instead of clearing the override.
                backend.CurrentConversation = value;
                backend.CurrentConversationHasValue = true;
            }
        }

        public virtual String Filter
        {
            get
            {
                // Same three-step lookup as CurrentConversation: own value if flagged, then the
                // parent's, then an empty string.
                if (backend.FilterHasValue)
                {
                    return backend.Filter;
                }

                if (parent != null)
                {
                    return parent.Filter;
                }

                return String.Empty;
            }
            set
            {
                backend.Filter = value;
                backend.FilterHasValue = true;
            }
        }
    }
}
