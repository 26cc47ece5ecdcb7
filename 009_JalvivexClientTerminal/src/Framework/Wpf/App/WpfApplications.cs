using System;
using System.Windows;

namespace Jalvivex.ClientTerminal.Framework.Wpf.App
{
    /// <summary>
    /// Application of the dark theme; WpfApplicationFactory creates it by its type name.
    /// </summary>
    public class WpfApplicationDarkChameleon : Application
    {
        public WpfApplicationDarkChameleon()
        {
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Terminal;component/src/Framework/Wpf/Themes/DarkChameleon.xaml", UriKind.Relative) });
        }
    }

    /// <summary>
    /// Application of the light theme.
    /// </summary>
    public class WpfApplicationBright : Application
    {
        public WpfApplicationBright()
        {
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Terminal;component/src/Framework/Wpf/Themes/Bright.xaml", UriKind.Relative) });
        }
    }
}
