/*
 * Frontend counterpart of the backend form settings. It has the same three nested grid settings,
 * but typed as frontends, built on window presenter settings and without any HasValue flags.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.ExecutionsControl;
using Jalvivex.ClientTerminal.Part.OrderTableControl;

namespace Jalvivex.ClientTerminal.Part.CompositeOrderTableForm
{
    public interface ICompositeOrderTablesFormSettingsFrontend : ICompositeOrderTablesFormSettings, IWindowPresenterSettingsFrontend
    {
        IOrdersControlSettingsFrontend AllOrdersGridsSettings { get; set;  }
        IOrdersControlSettingsFrontend OpenOrdersGridsSettings { get; set; }
        IExecutionsControlSettingsFrontend ExecutionsGridSettings { get; set; }
    }
}
