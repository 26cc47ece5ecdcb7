/*
 * Opens specific trading windows through the window manager. Each method builds a parameter
 * dictionary, gets the window for a fixed presenter type with those parameters and activates its
 * view. The orders-and-executions and positions windows take a single "Filter" entry, and the
 * trader parameters editor takes "TraderId" and "Market".
 */
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Part.CompositeOrderTableForm;
using Jalvivex.ClientTerminal.Part.PositionsForm;
using Jalvivex.ClientTerminal.Part.TraderParametersEditForm;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientTerminal.Framework.Navigation
{
    public class WindowsNavigator : IWindowsNavigator
    {
        private readonly IWindowManager windowManager;

        public WindowsNavigator(IWindowManager windowManager)
        {
            this.windowManager = windowManager;
        }

        public void NavigateToOrdersAndExecutions(string filter)
        {
            windowManager.Get<CompositeOrderTablesFormPresenter>(new Dictionary<string, object>()
            {
                { "Filter", filter },
            })
            .ActivateView();
        }

        public void NavigateToPositions(string filter)
        {
            windowManager.Get<PositionsFormPresenter>(new Dictionary<string, object>()
            {
                { "Filter", filter },
            })
            .ActivateView();
        }

        public void NavigateToTraderParametersEdit(string traderId, MajorMarkets market)
        {
            // Both values go in as given, including a null trader id, and the window manager
            // receives them under these exact key names.
            windowManager.Get<TraderParametersEditFormPresenter>(new Dictionary<string, object>()
            {
                { "TraderId", traderId },
                { "Market", market}
            })
            .ActivateView();
        }
    }
}
