/*
 * Selectable UI themes; each member carries a display name and a WPF application class attribute.
 */
using Jalvivex.ClientTerminal.Framework.Wpf.App;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Themes {
    public enum JalvivexTheme {
        [UniversalDisplayName("Dark")]
        [WpfApplicationClass(typeof(WpfApplicationDarkChameleon))]
        Dark,

        [UniversalDisplayName("Light")]
        [WpfApplicationClass(typeof(WpfApplicationBright))]
        Light
    }
}
