/*
 * A content control whose template is declared to hold a button named PART_OpenSettingsButtonBase
 * and a popup named PART_Popup. The constructor only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Jalvivex.ClientTerminal.CustomControl.SettingsPopup
{
    /// <summary>
    /// Interaction logic for SettingsPopup.xaml
    /// </summary>
    [TemplatePart(Name = "PART_OpenSettingsButtonBase", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    public partial class SettingsPopup : ContentControl
    {
        public SettingsPopup()
        {
            InitializeComponent();
        }
    }
}
