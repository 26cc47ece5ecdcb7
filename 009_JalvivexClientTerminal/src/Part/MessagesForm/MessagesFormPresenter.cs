/*
 * Presenter for the single Messages window, which ties the window's settings to the view and its
 * three child controls. The constructor wraps ApplySettings in a settings applier and hands one
 * child presenter per sub-control to the base class. When settings are applied, the window
 * position goes to the view and the whole settings object goes to each child control's view model.
 * Settings are saved under one fixed persist id with no category. IsSame matches every parameter
 * set, so any lookup against this presenter counts as a match.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Common;
using Jalvivex.Common.Utils;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;
using Microsoft.Win32;
using NLog;
using Jalvivex.ClientApi;
using Jalvivex.ClientTerminal.Part.ChatsListControl;
using Jalvivex.ClientTerminal.Part.MessageInputControl;
using Jalvivex.ClientTerminal.Part.MessagesControl;

namespace Jalvivex.ClientTerminal.Part.MessagesForm
{
    [MenuWindow(AllowCreation = false, GroupCaption = "T(Messages)", MenuName = "T(_Windows)", MenuPosition = 3, GroupPosition = 10, ShowCreated = false, AutomationId = "NewMessagesMenuItem")]
    [SettingsInstallerType(typeof(MessagesFormSettingsInstaller))]
    public sealed class MessagesFormPresenter : ManagedPresenterBase, ISingleWindow, IMenuWindow, ISettingsAwareWindow<MessagesFormSettings>
    {
        /// <summary>
        /// Fixed key under which this window's settings are stored, returned by PersistId.
        /// </summary>
        public const String MessagesFormPersistId = "MessagesForm";

        private readonly SimpleSettingsApplier<MessagesFormSettings> settingsApplier;

        private readonly IMessagesFormView view;

        public MessagesFormPresenter(IMessagesFormView view, IHotkeyManager hotkeyManager, Dictionary<String, Object> parameters = null) :
            base(view, parameters, hotkeyManager)
        {
            this.view = view;
            // The applier calls back into ApplySettings, so the view and its child controls must
            // already exist when settings arrive.
            this.settingsApplier = new SimpleSettingsApplier<MessagesFormSettings>(ApplySettings);

            // Each sub-control of the view gets its own presenter, passed to the base class
            // through AddDisposablePresenter.
            AddDisposablePresenter(new MessagesControlPresenter(view.MessagesControl));
            AddDisposablePresenter(new MessageInputControlPresenter(view.MessageInputControlView));
            AddDisposablePresenter(new ChatsListControlPresenter(view.ChatListControlView));
        }

        /// <summary>
        /// Only the new settings are used; oldSettings is ignored, so each apply pushes the full
        /// state again rather than a diff.
        /// </summary>
        private void ApplySettings(MessagesFormSettings oldSettings, MessagesFormSettings newSettings)
        {
            // Window geometry goes to the form itself before the children receive the full
            // settings object.
            view.ApplySettings(newSettings.WindowSettings);
            view.ChatListControlView.ViewModel.ApplySettings(newSettings);
            view.MessageInputControlView.ViewModel.ApplySettings(newSettings);
            view.MessagesControl.ViewModel.ApplySettings(newSettings);
        }

        #region IManagedPresenter

        /// <summary>
        /// Returns true whatever parameters are passed, so every request is treated as matching
        /// this presenter.
        /// </summary>
        public override bool IsSame(Dictionary<String, Object> parameters)
        {
            return true;
        }

        /// <summary>
        /// Exposes the view as the only additional object.
        /// </summary>
        public override Object[] Additional => new Object[] { this.view };

        public override String Caption => Strings.T("Messages");

        public override String WindowType => null;

        public override event EventHandler CaptionChanged;

        #endregion IManagedPresenter

        #region ISettingsAware

        public String PersistId => MessagesFormPersistId;

        /// <summary>
        /// No category, so these settings are keyed by the persist id alone.
        /// </summary>
        public String CategoryId => null;

        /// <summary>
        /// The untyped interface member returns the same applier instance as the typed
        /// SettingsApplier property.
        /// </summary>
        ISettingsApplier ISettingsAware.SettingsApplier => this.settingsApplier;

        public ISettingsApplier<MessagesFormSettings> SettingsApplier => this.settingsApplier;

        public event EventHandler<SettingsIdChangedEventArgs> CategoryChanged;

        public event EventHandler<SettingsIdChangedEventArgs> PersistIdChanged;

        #endregion ISettingsAware
    }
}
