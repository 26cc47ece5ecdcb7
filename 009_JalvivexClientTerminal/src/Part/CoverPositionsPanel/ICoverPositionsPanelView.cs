/*
 * Exposes the cover panel's view model as a read-only property.
 */
namespace Jalvivex.ClientTerminal.Part.CoverPositionsPanel
{
    public interface ICoverPositionsPanelView
    {
        CoverPositionPanelViewModel ViewModel { get; }
    }
}
