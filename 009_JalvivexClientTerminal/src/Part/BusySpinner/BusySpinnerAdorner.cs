using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Jalvivex.ClientTerminal.Part.BusySpinner
{
    /// <summary>
    /// This is an adorner implementation that contains the BusySpinner control
    /// </summary>
    public class BusySpinnerAdorner : Adorner
    {
        private readonly BusySpinner spinner;
        /// <summary>
        /// Kept as a private reference so MeasureOverride can read its current RenderSize.
        /// </summary>
        private readonly UIElement adornedElement;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="adornedElement">The UIElement that is being adorned</param>
        public BusySpinnerAdorner(UIElement adornedElement) : base(adornedElement)
        {
            this.adornedElement = adornedElement;
            spinner = new BusySpinner();
            AddVisualChild(spinner);
        }


        /// <summary>
        /// This method is required to return the number of UIElements that are contained in
        /// this visual
        /// </summary>
        protected override int VisualChildrenCount
        {
            // Must match GetVisualChild, which serves the spinner for every index.
            get { return 1; }
        }

        /// <summary>
        /// Convenience property to access the adorned element
        /// </summary>
        private UIElement Control
        {
            get { return adornedElement; }
        }

        /// <summary>
        /// This method is used by the parent to retrieve a specific child visual.
        /// We always return the BusySpinner as the only child.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        protected override Visual GetVisualChild(int index)
        {
            // Any index returns the spinner, since VisualChildrenCount is 1.
            return spinner;
        }

        /// <summary>
        /// We need to make the BusySpinner the same size as the AdornedElement so we
        /// can display it in the middle of the screen.
        /// </summary>
        /// <param name="constraint"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // Sizing to the adorned element's rendered size, not to the constraint, lets the
            // spinner cover and center over the whole control.
            spinner.Measure(Control.RenderSize);
            return Control.RenderSize;
        }

        /// <summary>
        /// This method will set the location of the BusySpinner object adorning the specified FrameworkElement
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The spinner fills the full arranged area, from (0,0) to finalSize.
            spinner.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
