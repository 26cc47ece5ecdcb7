/*
 * Opens a second window of the same presenter type as the window the hotkey was pressed in, with a
 * copy of its parameters and a snapshot of its settings. The command declines by returning false
 * when the context or window is of the wrong kind, or when the presenter type is not marked as
 * creatable from the menu. Once those checks pass, it either succeeds or throws.
 */
using System;
using System.Collections.Generic;

using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Windows;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands.System
{
    /// <summary>
    /// Opens copy of the current <see cref="ISettingsAwareWindow"/>.
    /// </summary>
    public class DuplicateWindowCommand : EventCommandBase
    {
        /// <summary>
        /// Identifier of this command.
        /// </summary>
        public const string DuplicateWindowCommandId = @"DuplicateWindow";

        private readonly IWindowManager windowManager;
        private readonly ICloseMinimizeManager closeMinimizeManager;
        private readonly ISettingsManager settingsManager;

        public DuplicateWindowCommand(IWindowManager windowManager,
            ICloseMinimizeManager closeMinimizeManager,
            ISettingsManager settingsManager)
            : base(DuplicateWindowCommandId, CloseMinimizeManagerCommandProvider.CategoryInfo)
        {
            this.windowManager = windowManager;
            this.closeMinimizeManager = closeMinimizeManager;
            this.settingsManager = settingsManager;
        }

        public override bool Execute(ICommandParameters parameters, IEventContext context)
        {
            HotkeyDefaultWindowContext typedContext = context as HotkeyDefaultWindowContext;
            if (typedContext == null)
                return false;

            ISettingsAwareWindow resultWindow = typedContext.Window as ISettingsAwareWindow;
            if (resultWindow == null)
                return false;

            Type presenterType = resultWindow.GetType();

            // The attribute is looked up on the concrete window type only, without inherited
            // attributes; a missing attribute and AllowCreation being false both end the command
            // with false.
            object[] attrs = presenterType.GetCustomAttributes(typeof(MenuWindowAttribute), false);
            if (attrs.Length >= 1)
            {
                MenuWindowAttribute menuWindowAttribute = attrs[0] as MenuWindowAttribute;
                if (menuWindowAttribute == null || !menuWindowAttribute.AllowCreation)
                    return false;
            }
            else
                return false;

            // The snapshot is taken from the source window before the new window is created, and
            // is later applied to whichever settings object the new window ends up with.
            ISettingsSnapshot settingsSnapshot =
                SettingsSnapshot.Get(resultWindow.GetSettings());

            // The parameter dictionary is copied into a new Dictionary so the two windows do not
            // hold the same instance; null parameters stay null.
            ISettingsAwareWindow newWindow = windowManager.Get(presenterType,
                    resultWindow.Parameters != null ? new Dictionary<string, object>(resultWindow.Parameters) : null) as ISettingsAwareWindow;
            if (newWindow == null)
            {
                throw new InvalidOperationException(@"New window wasn't settings aware.");
            }

            ISettings newSettings;
            // If the new window already has settings, the snapshot is written onto them. Otherwise
            // settings are fetched from the settings manager by presenter type, category and
            // persist id, overwritten with the snapshot, and then handed to the window.
            if (newWindow.GetSettings() != null)
            {
                settingsSnapshot.Apply(newWindow.GetSettings());
                newSettings = newWindow.GetSettings();
            }
            else
            {
                newSettings = settingsManager.GetSettings(presenterType,
                    newWindow.CategoryId, newWindow.PersistId);
                settingsSnapshot.Apply(newSettings);

                newWindow.ApplySettings(newSettings);
            }

            WindowPresenterSettings menuSettings = newSettings as WindowPresenterSettings;
            if (menuSettings != null)
            {
                // Shifts the copy one snap-grid step right and down; for example, Left 100 with a
                // 20-pixel horizontal step becomes 120.
                menuSettings.WindowSettings.Left += closeMinimizeManager.SnapGridHorizontalStepPixels;
                menuSettings.WindowSettings.Top += closeMinimizeManager.SnapGridVerticalStepPixels;
            }

            newWindow.ActivateView();

            return true;
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T(@"Open another copy of the current window");
        }
    }
}
