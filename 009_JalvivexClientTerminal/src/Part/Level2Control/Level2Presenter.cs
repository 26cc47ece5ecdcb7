/*
 * Connects a Level 2 view to the application. The constructor sets the view model's orientation
 * and attaches it to the data, execution, level 2 and trading-mode services. It then re-raises the
 * view's price-level clicks as its own PriceLevelClicked event with the same arguments. Settings
 * are passed first to the view model and then to the view.
 */
using System;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.Level2Control {

  public class Level2Presenter : ILevel2Presenter, IDisposablePresenter {

    public event EventHandler<PriceLevelClickedEventArgs> PriceLevelClicked;

    private readonly ILevel2View view;

    public Level2Presenter(ILevel2View view, ILinkDataService dataService, ILinkableExecutionQueryService linkableExecutionQueryService, ILevel2Provider level2Provider, ITradingModeIdentity tradingModeIdentity, bool isVertical) {
      this.view = view;
      // Orientation is set on the view model before Attach runs.
      view.ViewModel.IsVertical = isVertical;
      view.ViewModel.Attach(dataService, linkableExecutionQueryService, level2Provider, tradingModeIdentity);
      view.PriceLevelClicked += OnViewPriceLevelClicked;
    }

    public void HandleViewDestroyed() {
      // Disposing the view also disposes its view model and unhooks its grid mouse handlers.
      view.Dispose();
    }

    private void OnViewPriceLevelClicked(object sender, PriceLevelClickedEventArgs priceLevelClickedEventArgs) {
      RaisePriceLevelClicked(priceLevelClickedEventArgs);
    }

    public void ApplySettings(ILevel2ControlSettingsFrontend settings) {
      view.ViewModel.ApplySettings(settings);
      // The view model receives settings before the view applies them to the control.
      view.ApplySettings(settings);
    }

    protected virtual void RaisePriceLevelClicked(PriceLevelClickedEventArgs args) {
      EventUtil.Raise(PriceLevelClicked, this, args);
    }

    public void CenterDynamicView() {
    }
  }
}
