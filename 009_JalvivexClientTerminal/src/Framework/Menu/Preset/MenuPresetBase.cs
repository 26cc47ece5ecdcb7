namespace Jalvivex.ClientTerminal.Framework.Menu.Preset
{
    public abstract class MenuPresetBase : IMenuPreset
    {
        /// <summary>
        /// Presets go into a submenu by default.
        /// </summary>
        private bool putIntoSubmenu = true;

        public abstract void Execute();

        public bool PutIntoSubmenu
        {
            get { return putIntoSubmenu; }
            set { putIntoSubmenu = value; }
        }

        /// <summary>
        /// If not null, replaces window caption in the menu.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Defines position among other elements of the same submenu (defined by <see cref="MenuWindowAttribute.MenuPosition"/>), minimum first.
        /// </summary>
        public double ItemPosition { get; set; }
    }
}
