/*
 * Wraps a single position line and its model. Each Update or UpdateLotSize first changes the model
 * and then moves the line to the model's lot-scaled average price. A change to the unrealized
 * value only touches the model, because it does not move the line. The annotation's DataContext is
 * this view model, so its visuals can bind to Model.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using SciChart.Charting.Visuals.Annotations;
using System;
using System.Windows.Data;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Positions
{
    public class PositionAnnotationViewModel: IAnnotationViewModel
    {
        private readonly PositionAnnotation _annotation;

        public PositionAnnotationViewModel(IReadonlyPosition position, double lotSize)
        {
            // A null position is rejected here, before any annotation or model is created.
            if (position == null)
            {
                throw new ArgumentException("Position can not be null!");
            }

            _annotation = new PositionAnnotation();
            // The model comes from the notifying proxy creator rather than new, so that property
            // changes on it raise notifications.
            Model = AutoNotifyPropertyChangedProxyCreator.Instance.Create<PositionAnnotationModel>();

            // This must happen before Update, so the annotation already has its DataContext when
            // the model first fills in.
            _annotation.SetBinding(System.Windows.FrameworkElement.DataContextProperty, new Binding { Source = this });
            Update(position, lotSize);
        }

        public PositionAnnotationModel Model { get; }

        public IAnnotation Annotation => _annotation;

        public void Update(IReadonlyPosition position, double lotSize)
        {
            Model.Update(position, lotSize);
            Draw();
        }

        public void UpdateLotSize(double lotSize)
        {
            Model.UpdateLotSize(lotSize);
            Draw();
        }

        private void Draw()
        {
            // Setting Y1 and Y2 to the same value keeps the line horizontal at the average price.
            _annotation.Y1 = _annotation.Y2 = Model.AvgPrice;
        }

        /// <summary>
        /// No Draw here: the unrealized value does not change the line's position.
        /// </summary>
        public void UpdateUnrealized(double unrealized)
        {
            Model.Unrealized = unrealized;
        }
    }
}
