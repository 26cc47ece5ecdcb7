/*
 * Abstract base for link contexts that also carry an order input control. The window and link-info
 * callback go to GenericLinkContext, and the order form is stored once at construction and
 * returned unchanged by OrderForm for IOrderFormContext.
 */
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Part.SendOrderControl;
using System;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    public abstract class OrderFormContext : GenericLinkContext, IOrderFormContext
    {
        private readonly IOrderInputControl orderForm;

        protected OrderFormContext(IManagedPresenter window,
                                   Func<LinkInfo> getLinkInfo,
                                   IOrderInputControl orderForm)
            : base(window, getLinkInfo)
        {
            this.orderForm = orderForm;
        }


        public IOrderInputControl OrderForm
        {
            get { return orderForm; }
        }
    }
}
