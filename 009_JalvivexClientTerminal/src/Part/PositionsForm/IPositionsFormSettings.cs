/*
 * Positions form settings: which tab is open, the size units, and a filter string with a flag for
 * showing it.
 */
using Jalvivex.ClientTerminal.Framework.Formatting;

namespace Jalvivex.ClientTerminal.Part.PositionsForm
{
    public enum PositionsTabType
    {
        AllPositions,
        OpenPositions,
    }

    public interface IPositionsFormSettings
    {
        PositionsTabType OpenTab { get; set; }
        SizeUnits SizeUnits { get; set; }
        string Filter { get; set; }
        bool ShowFilter { get; set; }
    }
}
