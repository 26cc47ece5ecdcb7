/*
 * Window view of the level 2 form. Attach registers the form observer, and ApplySettings takes the
 * concrete Level2FormSettings class rather than an interface. The Get methods hand out the child
 * views, some as interfaces and some as concrete WPF views, and ChangeLevel2Control switches the
 * level 2 control by Level2Type.
 */
using Jalvivex.ClientTerminal.CustomControl.LinkerControl;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.InfoPanelControl;
using Jalvivex.ClientTerminal.Part.Level1Control;
using Jalvivex.ClientTerminal.Part.Level2.Level1BidAskControl;
using Jalvivex.ClientTerminal.Part.PositionRowControl;
using Jalvivex.ClientTerminal.Part.SendOrderControl.WpfSendOrderControl;

namespace Jalvivex.ClientTerminal.Part.Level2Form
{
    public interface ILevel2FormView : IWindowView
    {
        void Attach(ILevel2FormObserver level2FormObserver);
        void ApplySettings(Level2FormSettings settings);
        void Detach();
        TickerPanel.ITickerPanelView GetTickerControl();
        SendOrderControlView GetSendOrderControl();
        ILevel1ControlView GetLevel1Control();
        IPositionRowControlView GetPositionRowControl();
        InfoPanelControlWpfView GetInfoPanelControl();
        LinkerControlView GetLinkerControl();
        Level1BidAskControlView GetLevel1BidAskControl();
        /// <summary>
        /// Level2Type also has Unset, which is hidden from property grids, besides its three
        /// visible layouts.
        /// </summary>
        void ChangeLevel2Control(Level2Type type);
        Level2WpfFormViewModel ViewModel { get; }
    }
}
