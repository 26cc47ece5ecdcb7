/*
 * Watches a bound boolean through the Source property's change callback and writes true to one of
 * two flag properties on the same behavior instance, depending on the direction of the change.
 * Because this code never clears the flags, an edge produces a visible change on SetSignal or
 * ResetSignal only if something else has set that flag back to false.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Services
{
    /// <summary>
    /// Turns edges of Source into one-way writes. A rising edge sets SetSignal to true and a
    /// falling edge sets ResetSignal to true. Neither signal is set back to its other value
    /// here.
    /// </summary>
    public class SignalingControlBehavior : Behavior<FrameworkElement>
    {
        #region Properties

        #region Source

        /// <summary>
        /// The default of false means the first change of the bound value to true already counts as
        /// a rising edge.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(bool), typeof(SignalingControlBehavior),
                new UIPropertyMetadata(false, SourceValueChangedHandler));

        public bool Source
        {
            get => (bool)GetValue(SourceProperty);
            // Values reach these properties through bindings or SetValue on the dependency
            // property, neither of which uses this setter.
            set => throw new System.NotSupportedException();
        }

        #endregion

        #region SetSignal

        public static readonly DependencyProperty SetSignalProperty =
            DependencyProperty.Register("SetSignal", typeof(bool), typeof(SignalingControlBehavior),
                new UIPropertyMetadata(false));

        public bool SetSignal
        {
            get => (bool)GetValue(SetSignalProperty);
            set => throw new System.NotSupportedException();
        }

        #endregion

        #region Secondaries

        public static readonly DependencyProperty ResetSignalProperty =
            DependencyProperty.Register("ResetSignal", typeof(bool), typeof(SignalingControlBehavior),
                new UIPropertyMetadata(false));

        public bool ResetSignal
        {
            get => (bool)GetValue(ResetSignalProperty);
            set => throw new System.NotSupportedException();
        }

        #endregion        

        #endregion

        /// <summary>
        /// WPF calls this only when the value actually changes, so repeated writes of the same
        /// value produce no edge. For example, false to true writes SetSignal and true to false
        /// writes ResetSignal.
        /// </summary>
        private static void SourceValueChangedHandler(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Pos.edge
            if (!(bool)e.OldValue
                && (bool)e.NewValue)
                sender.SetValue(SetSignalProperty, true);

            // Neg edge
            if ((bool)e.OldValue
                && !(bool)e.NewValue)
                sender.SetValue(ResetSignalProperty, true);
        }
    }
}
