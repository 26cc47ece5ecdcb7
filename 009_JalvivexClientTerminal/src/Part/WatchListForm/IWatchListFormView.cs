/*
 * Contract for the watch list window's view: beyond generic window operations it takes form
 * settings, hands out its watch list, ticker panel and linker control views, exposes its view
 * model, and is attached to a link manager.
 */
using System.Windows;
using System.Windows.Forms;
using Jalvivex.ClientTerminal.CustomControl.LinkerControl;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.TickerPanel;
using Jalvivex.ClientTerminal.Part.WatchListControl;

namespace Jalvivex.ClientTerminal.Part.WatchListForm
{
    public interface IWatchListFormView : IWindowView, IWindowOperations, IWin32Window, IActivatableView, IHotkeySource
    {
        void ApplySettings(WatchListFormSettings settings);
        IWatchListControlView GetWatchListControl();
        ITickerPanelView GetTickerPanelControl();
        void Attach(ILinkManager linkManager);
        ILinkerControlView GetLinkerControlView();
        WatchListFormViewModel ViewModel { get; }
    }
}
