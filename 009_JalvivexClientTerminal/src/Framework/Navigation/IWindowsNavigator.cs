/*
 * Opens positions, or orders and executions, with a text filter, or trader parameter editing for a
 * market.
 */
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientTerminal.Framework.Navigation {
    public interface IWindowsNavigator {
        void NavigateToPositions(string filter);
        void NavigateToOrdersAndExecutions(string filter);
        void NavigateToTraderParametersEdit(string traderId, MajorMarkets market);
    }
}
