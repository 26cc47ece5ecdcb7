/*
 * A ToggleButton-based switch whose one addition is a SwitchStyle dependency property. Its look
 * comes from the XAML loaded in the constructor.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.CustomControl.OnOffSwitch
{
    /// <summary>
    /// Interaction logic for OnOffSwitch.xaml
    /// </summary>
    public partial class OnOffSwitch : ToggleButton
    {
        /// <summary>
        /// The registered name comes from a lambda on the CLR property, so the two names stay
        /// matched. The default is OnOffSwitchStyle.OnOff.
        /// </summary>
        public static readonly DependencyProperty SwitchStyleProperty = DependencyProperty.Register(
            Property.NameOf((OnOffSwitch x) => x.SwitchStyle),
            typeof(OnOffSwitchStyle),
            typeof(OnOffSwitch),
            new PropertyMetadata(OnOffSwitchStyle.OnOff));

        public OnOffSwitch()
        {
            InitializeComponent();
        }

        public OnOffSwitchStyle SwitchStyle
        {
            get { return (OnOffSwitchStyle) GetValue(SwitchStyleProperty); }
            set { SetValue(SwitchStyleProperty, value); }
        }
    }
}
