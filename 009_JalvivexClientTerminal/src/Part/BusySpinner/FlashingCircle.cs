using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Shapes;
using Jalvivex.ClientTerminal.Framework.Wpf.App;

namespace Jalvivex.ClientTerminal.Part.BusySpinner
{
    public class FlashingCircle : UserControl, IComponentConnector
    {
        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(TimeSpan), typeof(FlashingCircle), new PropertyMetadata(default(TimeSpan)));

        public TimeSpan Duration {
            get { return (TimeSpan)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public FlashingCircle() {
            InitializeComponent();
        }

        #region Частные методы

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Terminal;component/part/busyspinner/flashingcircle.xaml", System.UriKind.Relative);
            
            ApplicationWrapper.LoadComponent(this, resourceLocater);
        }

        void IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId) {
            case 1:
                WholeControl = (FlashingCircle)target;
                return;
            case 2:
                Ellipse = (Ellipse)target;
                return;
            default:
                _contentLoaded = true;
                return;
            }
        }
        #endregion

        #region Поля

        internal FlashingCircle WholeControl;
        internal Ellipse Ellipse;
        private bool _contentLoaded;
        
        #endregion
    }
}
