/*
 * Hotkey context for a Level 2 window that adds the window's trader account and a default-quantity
 * calculator to the order-form context. CancelCommand.Execute reads Account when the current user
 * is a manager, to find the subordinate trader's execution service.
 */
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Part.SendOrderControl;
using System;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    public class Level2WindowContext : OrderFormContext, ILevel2WindowContext
    {
        private readonly string account;
        public IDefaultQuantityCalculator QtyCalculator { get; private set; }
        
        public Level2WindowContext(IManagedPresenter window, Func<LinkInfo> getLinkInfo,
            IOrderInputControl orderForm, IDefaultQuantityCalculator qtyCalculator, string account)
            : base(window, getLinkInfo, orderForm)
        {
            this.account = account;

            QtyCalculator = qtyCalculator;
        }

        public string Account
        {
            get { return account; }
        }
    }
}
