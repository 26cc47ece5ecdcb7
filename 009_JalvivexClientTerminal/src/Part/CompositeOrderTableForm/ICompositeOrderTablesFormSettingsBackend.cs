/*
 * Backend form settings that nest backend settings for the all-orders, open-orders and executions
 * grids. They add one HasValue flag for each of the three shared settings.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.ExecutionsControl;
using Jalvivex.ClientTerminal.Part.OrderTableControl;

namespace Jalvivex.ClientTerminal.Part.CompositeOrderTableForm
{
    public interface ICompositeOrderTablesFormSettingsBackend : ICompositeOrderTablesFormSettings, ISettingsBackend
    {
        /// <summary>
        /// The two order grids share one settings type; only the executions grid uses a different
        /// one.
        /// </summary>
        IOrdersControlSettingsBackend AllOrdersGridsSettings { get; set; }
        IOrdersControlSettingsBackend OpenOrdersGridsSettings { get; set; }
        IExecutionsControlSettingsBackend ExecutionsGridSettings { get; set; }

        bool OpenTabHasValue { get; set; }
        bool FilterHasValue { get; set; }
        bool ShowFilterHasValue { get; set; }
    }
}
