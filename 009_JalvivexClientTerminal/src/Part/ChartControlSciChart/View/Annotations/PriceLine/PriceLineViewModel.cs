using System.Windows;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.HorizontalLine;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Core.Extensions;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.PriceLine
{
    /// <summary>
    /// A horizontal line at a price that the user can drag; IsDragging follows the drag, and
    /// GetPrice reads where the line was dropped. The line's template binds to this view model.
    /// </summary>
    public abstract class PriceLineViewModel : AutoNotifyBaseClass, IAnnotationViewModel
    {
        private readonly CustomHorizontalLineAnnotation annotation;
        private bool isDragging;

        protected PriceLineViewModel(CustomHorizontalLineAnnotation annotation)
        {
            this.annotation = annotation;
            annotation.IsEditable = true;
            annotation.SetBinding(FrameworkElement.DataContextProperty, new Binding { Source = this });
            annotation.DragStarted += (sender, args) => IsDragging = true;
            annotation.DragEnded += (sender, args) => IsDragging = false;
        }

        public IAnnotation Annotation => annotation;

        public bool IsDragging
        {
            get { return isDragging; }
            set
            {
                isDragging = value;
                RaisePropertyChanged(nameof(IsDragging));
            }
        }

        /// <summary>
        /// The price the line stands at.
        /// </summary>
        public virtual double GetPrice() => annotation.Y1.ToDouble();

        protected void Draw(double price)
        {
            annotation.Y1 = annotation.Y2 = price;
        }
    }
}
