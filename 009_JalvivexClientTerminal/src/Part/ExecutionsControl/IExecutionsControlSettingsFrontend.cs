/*
 * Frontend executions settings: the shared appearance settings plus nested frontend data grid
 * settings, with no HasValue flags.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Part.ExecutionsControl
{
    public interface IExecutionsControlSettingsFrontend : IExecutionsControlSettings, ISettings
    {
        IDataGridSettingsFrontend DGridSettings { get; set; }
    }
}
