/*
 * View contract for the positions window. It merges the shared window, activation and hotkey
 * interfaces. It adds settings application from a concrete settings type and accessors for the
 * cover positions panel, the linker control and the view model. It also exposes one positions grid
 * and one totals row each for the all and open tabs, matching the nested settings parts.
 */
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.CoverPositionsPanel;
using Jalvivex.ClientTerminal.Part.PositionsControl;
using Jalvivex.ClientTerminal.Part.TotalPositionRowControl;
using System.Windows.Forms;
using Jalvivex.ClientTerminal.CustomControl.LinkerControl;

namespace Jalvivex.ClientTerminal.Part.PositionsForm
{
    public interface IPositionsFormView : IWindowView,
    IWindowOperations,
    IWin32Window,
    IActivatableView,
    IHotkeySource
    {
        void ApplySettings(PositionsFormSettings settings);
        ICoverPositionsPanelView GetCoverPositionsView();
        IPositionsControlView GetAllPositionsControlView();
        IPositionsControlView GetOpenPositionsControlView();
        ITotalPositionRowControlView GetAllTotalsRowControlView();
        ITotalPositionRowControlView GetOpenTotalsRowControlView();

        PositionsFormViewModel ViewModel { get; }

        ILinkerControlView GetLinkerControlView();
    }
}
