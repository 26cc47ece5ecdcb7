/*
 * Appearance of the executions grid: default, background and selection colors, one font, and a
 * color for each of the buy, short and sell sides.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Part.ExecutionsControl
{
    public interface IExecutionsControlSettings
    {
        StorableColor DefaultColor { get; set; }
        StorableColor BackgroundColor { get; set; }
        StorableColor SelectionColor { get; set; }
        StorableFont Font { get; set; }
        /// <summary>
        /// Short gets its own color, separate from sell.
        /// </summary>
        StorableColor BuySideColor { get; set; }
        StorableColor ShortSideColor { get; set; }
        StorableColor SellSideColor { get; set; }
    }
}
