/*
 * Adds a single price level to the Level2 window context. The window, link-info callback, order
 * form, default-quantity calculator and account go to the base constructor, while the price level
 * is stored here at construction and exposed read-only through IPriceLevelContext.
 */
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Part.Level2Control;
using Jalvivex.ClientTerminal.Part.SendOrderControl;
using System;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    public class OrderFormAndPriceLevelContext : Level2WindowContext, IPriceLevelContext
    {
        private readonly IPriceLevelInfo priceLevel;

        public OrderFormAndPriceLevelContext(IManagedPresenter window,
                                             Func<LinkInfo> getLinkInfo,
                                             IOrderInputControl orderForm,
                                             IDefaultQuantityCalculator calculator,
                                             IPriceLevelInfo priceLevel,
                                             string account)
            : base(window, getLinkInfo, orderForm, calculator, account)
        {
            this.priceLevel = priceLevel;
        }

        public IPriceLevelInfo PriceLevel
        {
            get { return priceLevel; }
        }
    }
}
