/*
 * Window view for the composite order form. It applies the form settings, hands out its
 * executions, open-orders and all-orders controls, and exposes its view model; the open-orders and
 * all-orders controls share one control type.
 */
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.ExecutionsControl;
using Jalvivex.ClientTerminal.Part.OrderTableControl;

namespace Jalvivex.ClientTerminal.Part.CompositeOrderTableForm
{
    public interface ICompositeOrderTablesFormView : IWindowView
    {
        void ApplySettings(CompositeOrderTablesFormSettings settings);

        ExecutionsControlWpfView GetExecutionsControl();

        OrderTableControlWpfView GetOpenOrdersControl();

        OrderTableControlWpfView GetAllOrdersControl();

        CompositeOrderTablesFormViewModel ViewModel { get; }
    }
}
