/*
 * Backend executions settings: one HasValue flag for each of the seven shared settings, plus
 * nested backend data grid settings.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Part.ExecutionsControl
{
    public interface IExecutionsControlSettingsBackend : IExecutionsControlSettings, ISettingsBackend
    {
        bool DefaultColorHasValue { get; set; }
        bool BackgroundColorHasValue { get; set; }
        bool SelectionColorHasValue { get; set; }
        bool FontHasValue { get; set; }
        bool BuySideColorHasValue { get; set; }
        bool ShortSideColorHasValue { get; set; }
        bool SellSideColorHasValue { get; set; }
        /// <summary>
        /// Unlike the seven appearance settings, the nested grid settings have no HasValue flag.
        /// </summary>
        IDataGridSettingsBackend DGridSettings { get; set; }
    }
}
