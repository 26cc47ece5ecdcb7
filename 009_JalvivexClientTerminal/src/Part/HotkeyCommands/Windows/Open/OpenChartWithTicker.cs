/*
 * Four hotkey commands that open or activate a chart, Time & Sales, Level 2 or Twitter window for
 * a configured ticker. Each one only binds a presenter type, a localized window label, a command
 * id and the window-manager category. OpenWindowWithSpecifiedTickerCommand performs the lookup and
 * the activation, and it uses the label in descriptions such as "Open window `chart` with ticker
 * ABC".
 */
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.ChartFormSciChart;
using Jalvivex.ClientTerminal.Part.TimeSalesForm;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Windows.Open
{
    /// <summary>
    /// TWindowType is ChartFormPresenter, so windowManager.Get receives this presenter type
    /// together with the ticker.
    /// </summary>
    public class OpenChartWithTicker : OpenWindowWithSpecifiedTickerCommand<ChartFormPresenter>
    {
        public const string OpenChartWithTickerCommandId = "OpenChartWithTicker";

        public OpenChartWithTicker(IWindowManager windowManager)
            : base(windowManager, Strings.T("chart"), OpenChartWithTickerCommandId, CloseMinimizeManagerCommandProvider.CategoryInfo)
        {
        }
    }

    public class OpenTimeSalesWithTicker : OpenWindowWithSpecifiedTickerCommand<TimeSalesFormPresenter>
    {
        public const string OpenTimeSalesWithTickerCommandId = "OpenTimeSalesWithTicker";

        /// <summary>
        /// The label "time &amp; sales" appears only in the description text; the window itself is
        /// chosen by TimeSalesFormPresenter.
        /// </summary>
        public OpenTimeSalesWithTicker(IWindowManager windowManager)
            : base(windowManager, Strings.T("time & sales"),
                OpenTimeSalesWithTickerCommandId, CloseMinimizeManagerCommandProvider.CategoryInfo)
        {
        }
    }

    public class OpenLevel2WithTicker : OpenWindowWithSpecifiedTickerCommand<Level2Form.Level2FormPresenter>
    {
        public const string OpenLevel2WithTickerCommandId = "OpenLevel2WithTicker";
        
        public OpenLevel2WithTicker(IWindowManager windowManager)
            : base(windowManager, Strings.T("level 2"), OpenLevel2WithTickerCommandId, CloseMinimizeManagerCommandProvider.CategoryInfo)
        {
        }
    }

    public class OpenTwitterWithTicker : OpenWindowWithSpecifiedTickerCommand<TwitterForm.TwitterFormPresenter>
    {
        public const string OpenTwitterWithTickerCommandId = "OpenTwitterWithTicker";

        public OpenTwitterWithTicker(IWindowManager windowManager)
            : base(windowManager, Strings.T("twitter"), OpenTwitterWithTickerCommandId, CloseMinimizeManagerCommandProvider.CategoryInfo)
        {
        }
    }
}
