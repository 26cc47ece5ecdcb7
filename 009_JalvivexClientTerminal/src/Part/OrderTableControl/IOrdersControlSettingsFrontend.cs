/*
 * Frontend view of the order grid settings, which adds ISettings and the grid settings in frontend
 * form.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.OrderTableControl
{
    public interface IOrdersControlSettingsFrontend : IOrdersControlSettings, ISettings
    {
        IDataGridSettingsFrontend GridSettings { get; set; }
    }
}
