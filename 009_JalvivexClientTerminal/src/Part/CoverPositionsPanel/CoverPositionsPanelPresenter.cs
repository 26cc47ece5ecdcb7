/*
 * Wires a cover panel view to its services. The constructor passes them into the view's view model
 * through Init. ApplySettings forwards settings only after checking that they are the concrete
 * CoverPositionsPanelSettings type.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Part.ManualTradeForm;
using Jalvivex.ClientTerminal.Part.PositionsControl;
using ICurrentUserService = Jalvivex.ClientApi.Auth.ICurrentUserService;
using IExecutionCommandService = Jalvivex.ClientApi.Exec.IExecutionCommandService;

namespace Jalvivex.ClientTerminal.Part.CoverPositionsPanel
{
    public class CoverPositionsPanelPresenter : IDisposablePresenter
    {
        private readonly ICoverPositionsPanelView view;

        public CoverPositionsPanelPresenter(ICoverPositionsPanelView view,
                                            ICurrentUserService currentUserService, 
                                            IExecutionCommandService executionCommandService, 
                                            Func<IList<PositionKey>> selectedPositionsGetter, 
                                            ManualTradeFormService manualTradeFormService)
        {
            this.view = view;
            // Because this runs in the constructor, Init always precedes any ApplySettings call
            // made through this presenter.
            this.view.ViewModel.Init(currentUserService, executionCommandService,selectedPositionsGetter,manualTradeFormService);
        }

        public void HandleViewDestroyed()
        {
        }

        public void ApplySettings(ICoverPositionsPanelSettings coverPositionsPanelSettings)
        {
            // The view model's ApplySettings accepts only the concrete type, so any other
            // implementation of the interface is refused with an InvalidOperationException naming
            // the received type.
            var coverPositionsPanelSettingsCasted = coverPositionsPanelSettings as CoverPositionsPanelSettings;
            if (coverPositionsPanelSettingsCasted == null)
            {
                throw new InvalidOperationException("Settings provided must be a instance of CoverPositionsPanelSettings " +
                                                    "except of " + coverPositionsPanelSettings.GetType());
            }

            view.ViewModel.ApplySettings(coverPositionsPanelSettingsCasted);
        }
    }
}
