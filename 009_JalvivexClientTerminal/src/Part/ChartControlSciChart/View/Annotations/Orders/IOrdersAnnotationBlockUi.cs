/*
 * UI-side order annotations: one is added from read-only order data, then updated, refreshed for
 * lot size or removed through its OrderAnnotationViewModel.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Orders
{
    public interface IOrdersAnnotationBlockUi
    {
        void ClearAnnotations();

        void UpdateAnnotation(OrderAnnotationViewModel viewModel, IReadonlyOrder order);

        void UpdateAnnotationLotSize(OrderAnnotationViewModel viewModel);

        void RemoveAnnotation(OrderAnnotationViewModel viewModel);

        void AddAnnotation(IReadonlyOrder order);
    }
}
