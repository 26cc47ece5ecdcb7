/*
 * Splash window that removes its icon after loading its markup and passes action text on to its
 * embedded pane.
 */
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Manager.Views.Wpf;

namespace Jalvivex.ClientTerminal.Part.Splash
{
    public partial class SplashWpfForm : ManagedWpfViewBase
    {
        public SplashWpfForm()
        {
            InitializeComponent();
            RemoveIcon();
        }

        public void SetActionText(string action)
        {
            Pane.SetActionText(action);
        }
    }
}
