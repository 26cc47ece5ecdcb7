using System;

using Jalvivex.ClientTerminal.Framework.Menu.Preset;

namespace Jalvivex.ClientTerminal.Framework.Menu
{
    /// <summary>
    /// Defines menu item attributes
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class MenuWindowAttribute : Attribute
    {
        /// <summary>
        /// Defaults: creation allowed, history capped at 10 items, created windows shown.
        /// </summary>
        private bool allowCreation = true;
        private int maxHistoryLength = 10;
        private bool showCreated = true;
        private Type presetInstaller;

        /// <summary>
        /// Sets menu group name.
        /// </summary>
        public string GroupCaption { get; set; }

        /// <summary>
        /// Sets menu group position. Menu groups are sorted small to big. Positions equal groups are sorted alphabetically by caption.
        /// </summary>
        public double GroupPosition { get; set; }

        /// <summary>
        /// Whether to allow creation. If false, this window type will appear as a non-creatable.
        /// </summary>
        public bool AllowCreation
        {
            get { return allowCreation; }
            set { allowCreation = value; }
        }

        /// <summary>
        /// Allows saving last used parameter values so they can be shown next time user wants to create this window, default is false.
        /// </summary>
        public bool AllowHistory { get; set; }

        /// <summary>
        /// Limits amount of history items.
        /// </summary>
        public int MaxHistoryLength
        {
            get { return maxHistoryLength; }
            set { maxHistoryLength = value; }
        }

        /// <summary>
        /// Allows a fast creation of window. Setting PresetInstallerType to presenter type will fire Execute on the elements of container collection directly as a response to the user MenuItem click event.
        /// </summary>
        public Type PresetInstaller
        {
            get { return presetInstaller; }
            set
            {
                // A null value also fails this check and throws.
                if (!typeof(IPresetInstaller).IsAssignableFrom(value))
                {
                    throw new InvalidOperationException("Preset installer type should implement IPresetInstaller interface.");
                }

                presetInstaller = value;
            }
        }

        /// <summary>
        /// Sets menu item caption. If null, then class name is used instead.
        /// </summary>
        public string MenuName { get; set; }

        /// <summary>
        /// Sets menu item position in the group.
        /// </summary>
        public double MenuPosition { get; set; }

        /// <summary>
        /// If this menu item allows window creation, menu will show a list of already created windows and allow to switch any of them to active window.
        /// </summary>
        public bool ShowCreated
        {
            get { return showCreated; }
            set { showCreated = value; }
        }

        /// <summary>
        /// Always create submenu for window group (from GroupCaption) with the given name, even if the group only contains one menu element. If not set, a menu element will not be put into submenu if there is no other visible elements in the group.
        /// </summary>
        public bool ForceSeprator
        {
            get;
            set;
        }

        /// <summary>
        /// Inside MenuItemModel this property will be packed to its AutomationId property for further
        /// manipulation getting menu automation peers for some test cases purposes.
        /// </summary>
        public string AutomationId
        {
            get; set;
        }

        /// <summary>
        /// Wheather the window should be located at the first level of hierarchy or inside a submenu.
        /// </summary>
        public bool IsRootButton
        {
            get; set;
        }

        /// <summary>
        /// Treat this window as a settings window and move it to settings panel
        /// </summary>
        public bool IsSettings
        {
            get;
            set;
        }
    }
}
