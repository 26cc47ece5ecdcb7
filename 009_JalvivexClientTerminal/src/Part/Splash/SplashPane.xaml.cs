/*
 * Splash content whose only behaviour is replacing its action label's text with the given string.
 */
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Part.Splash
{
    public partial class SplashPane : UserControl
    {
        public SplashPane()
        {
            InitializeComponent();
        }

        public void SetActionText(string action)
        {
            this.ActionLabel.Text = action;
        }
    }
}
