/*
 * A user control that loads its XAML layout through ApplicationWrapper once, guarded by a flag
 * that both InitializeComponent and Connect set.
 */
using System;
using System.Windows.Controls;
using System.Windows.Markup;
using Jalvivex.ClientTerminal.Framework.Wpf.App;

namespace Jalvivex.ClientTerminal.Part.BusySpinner
{
    public class BusySpinner : UserControl, IComponentConnector
    {
        public BusySpinner() {
            InitializeComponent();
        }

        #region Частные методы

        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            Uri resourceLocater = new Uri("/Terminal;component/part/busyspinner/busyspinner.xaml", System.UriKind.Relative);
            ApplicationWrapper.LoadComponent(this, resourceLocater);
        }

        /// <summary>
        /// Wires no named elements; it ignores connectionId and target and only sets the loaded
        /// flag.
        /// </summary>
        void IComponentConnector.Connect(int connectionId, object target) {
            _contentLoaded = true;
        }

        #endregion

        #region Поля

        private bool _contentLoaded;

        #endregion
    }
}
