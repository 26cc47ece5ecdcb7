/*
 * Measures like an ordinary Grid, then rounds the desired width up to the next whole multiple of
 * SizeStep while keeping the measured height, so the panel's width changes only in fixed steps.
 */
namespace Jalvivex.ClientTerminal.Part.TickerPanel
{
    using System;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;

    public class HorizontalStepResizingGrid : Grid
    {
        public static readonly DependencyProperty SizeStepProperty = DependencyProperty.Register("SizeStep", typeof(double), typeof(HorizontalStepResizingGrid), new PropertyMetadata(1.0));
        public double SizeStep
        {
            get
            {
                return (double)GetValue(SizeStepProperty);
            }
            set
            {
                SetValue(SizeStepProperty, value);
            }
        }

        #region Overrides

        protected override Size MeasureOverride(Size constraint)
        {
            var baseSize = base.MeasureOverride(constraint);
            // Example: a measured width of 130 with SizeStep 50 gives Math.Ceiling(2.6) = 3, so
            // 150; a width of 100 is already a multiple and stays 100.
            return new Size(Math.Ceiling(baseSize.Width / SizeStep) * SizeStep, baseSize.Height);
        }

        #endregion
    }
}
