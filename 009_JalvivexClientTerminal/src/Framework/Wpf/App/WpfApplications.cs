using System.Windows;

namespace Jalvivex.ClientTerminal.Framework.Wpf.App
{
    /// <summary>
    /// Application of the dark theme; WpfApplicationFactory creates it by its type name.
    /// </summary>
    public class WpfApplicationDarkChameleon : Application
    {
    }

    /// <summary>
    /// Application of the light theme.
    /// </summary>
    public class WpfApplicationBright : Application
    {
    }
}
