/*
 * Frontend side of these settings, which adds ISettings and the grid settings in their frontend
 * form.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.NewHighNewLowControl
{
    public interface INewHighNewLowControlSettingsFrontend : INewHighNewLowControlSettings, ISettings
    {
        IDataGridSettingsFrontend GridSettings { get; set; }
    }
}
