/*
 * Defines the positions table modes, with explicit values 0 and 1, and the positions grid's user
 * settings. The settings are colors for long, short and flat sides, for positive, negative and
 * zero figures, and for default, background and selection, plus a font.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.PositionsControl
{
    public enum PositionsTableMode
    {
        AllPositions = 0,
        OpenPositions = 1,
    }

    public interface IPositionsControlSettings
    {
        StorableColor LongSideColor { get; set; }
        StorableColor ShortSideColor { get; set; }
        StorableColor FlatSideColor { get; set; }
        StorableColor PositiveFigureColor { get; set; }
        StorableColor NegativeFigureColor { get; set; }
        StorableColor ZeroFigureColor { get; set; }
        StorableColor DefaultColor { get; set; }
        StorableColor BackgroundColor { get; set; }
        StorableColor SelectionColor { get; set; }
        StorableFont Font { get; set; }
    }
}
