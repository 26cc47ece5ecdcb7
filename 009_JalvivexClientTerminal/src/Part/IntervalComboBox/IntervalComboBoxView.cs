/*
 * Combo box for intervals that can shrink to a fixed width while collapsed. Setting IsCollapsed to
 * true remembers the current Width and applies CollapsedWidth; setting it back to false restores
 * the remembered Width. FullWidth reports the uncollapsed width in either state.
 */
using Jalvivex.ClientTerminal.Framework.Wpf.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Part.IntervalComboBox
{
    public partial class IntervalComboBoxView : ComboBox, ICollapsableControl
    {
        /// <summary>
        /// Width at the moment of the last collapse; it only matters while IsCollapsed is true, and
        /// it is written back on expansion, so a Width set while collapsed is replaced then.
        /// </summary>
        private double savedWidth;

        public bool IsCollapsed
        {
            get { return (bool)GetValue(IsCollapsedProperty); }
            set { SetValue(IsCollapsedProperty, value); }
        }

        public static readonly DependencyProperty IsCollapsedProperty =
            DependencyProperty.Register("IsCollapsed", typeof(bool), typeof(IntervalComboBoxView), new PropertyMetadata(false, IsCollapsedPropertyChanged));

        private static void IsCollapsedPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var view = dependencyObject as IntervalComboBoxView;
            if (view == null)
                return;

            if ((bool)e.NewValue == true)
            {
                view.savedWidth = view.Width;
                // CollapsedWidth defaults to 0, so a view collapsed without setting it gets zero
                // width.
                view.Width = view.CollapsedWidth;
                return;
            }

            view.Width = view.savedWidth;
        }

        public double CollapsedWidth
        {
            get { return (double)GetValue(CollapsedWidthProperty); }
            set { SetValue(CollapsedWidthProperty, value); }
        }

        public static readonly DependencyProperty CollapsedWidthProperty =
            DependencyProperty.Register("CollapsedWidth", typeof(double), typeof(IntervalComboBoxView), new PropertyMetadata(0d));

        public double FullWidth
        {
            get
            {
                if (!IsCollapsed)
                    return this.Width;

                return savedWidth;
            }
        }

        public IntervalComboBoxView()
        {
            InitializeComponent();
        }
    }
}
