/*
 * Backend positions grid settings. Each of the ten base values has a bool HasValue twin with the
 * same name stem. The nested grid settings, which the base interface lacks, carry no flag.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.PositionsControl
{
    public interface IPositionsControlSettingsBackend : IPositionsControlSettings, ISettingsBackend
    {
        bool LongSideColorHasValue { get; set; }
        bool ShortSideColorHasValue { get; set; }
        bool FlatSideColorHasValue { get; set; }
        bool PositiveFigureColorHasValue { get; set; }
        bool NegativeFigureColorHasValue { get; set; }
        bool ZeroFigureColorHasValue { get; set; }
        bool DefaultColorHasValue { get; set; }
        bool BackgroundColorHasValue { get; set; }
        bool SelectionColorHasValue { get; set; }
        bool FontHasValue { get; set; }

        IDataGridSettingsBackend GridSettings { get; set; }
    }
}
