/*
 * A disposable order entry view. Init wires in the observer, a SendOrderModel and four client
 * services, and ApplySettings takes frontend settings. IsQtyFocused, FocusElement and SetQtyFocus
 * steer keyboard focus, and the view model is exposed as ViewModel.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Part.SendOrderControl.WpfSendOrderControl;
using System;

namespace Jalvivex.ClientTerminal.Part.SendOrderControl
{
    public interface ISendOrderView : IDisposable
    {
        void Init(ISendOrderObserver observer, SendOrderModel model, ICurrentUserService currentUserService, ILinkableExecutionQueryService executionQueryService, IDestinationsProvider destinationsProvider, IEasyToBorrowService easyToBorrowService);
        void ApplySettings(ISendOrderControlSettingsFrontend savedSettings);

        bool IsQtyFocused { get; }
        void FocusElement(OrderFormElement element);
        /// <summary>
        /// Метод устанавливает фокус на поле размера ордера или сбрасывает его.
        /// </summary>
        void SetQtyFocus(bool focus, bool selectAll);

        SendOrderControlViewModel ViewModel { get; }
    }
}
