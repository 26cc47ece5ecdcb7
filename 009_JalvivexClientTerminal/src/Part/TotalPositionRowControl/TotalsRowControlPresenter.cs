/*
 * Drives the totals row for a positions view. Once loaded, a Pulser given 1000 ms calls
 * TimerOnElapsed, which feeds every PositionRow in the positions view into the TotalPositionRow
 * model between StartUpdate and EndUpdate. Settings come through an
 * ExtendedDeferredSettingsApplier. A full apply passes them to the view and updates the shared
 * formatter's size units, while a change notification for SizeUnits alone updates only the
 * formatter. HandleLoaded starts the pulser and settings forwarding; HandleViewDestroyed disposes
 * the applier, stops the pulser and detaches the view.
 */
namespace Jalvivex.ClientTerminal.Part.TotalPositionRowControl
{
    using System.Collections.Generic;
    using System.Linq;
    using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
    using Jalvivex.ClientTerminal.Part.PositionsControl;
    using Common.Utils;
    using CommonRowControl;
    using Framework.Formatting;
    using Framework.Manager;
    using Framework.Settings;
    using Framework.Settings.Applier;

    public class TotalsRowControlPresenter : IDisposablePresenter, ICommonRowControlObserver, ISettingsAware<ITotalPositionRowControlSettingsFrontend>
    {
        private const int UpdateTimeMs = 1000;
        private readonly TotalPositionRow _model;

        /// <summary>
        /// This one formatter instance is handed to the model in the constructor, and
        /// OnSizeUnitsSettingChanged later changes its SizeUnits, so unit changes reach the model
        /// through it.
        /// </summary>
        private readonly SizesPricesFormatter _formatter = new SizesPricesFormatter(false);
        
        private readonly ITotalPositionRowControlView _view;
        private readonly PositionsCollectionView _positions;
        private readonly Pulser _pulser;
        private readonly ExtendedDeferredSettingsApplier<ITotalPositionRowControlSettingsFrontend> _settingsApplier;

        public TotalsRowControlPresenter(
            ITotalPositionRowControlView view,
            PositionsCollectionView positions,
            IActivator activator)

        {
            this._pulser = new Pulser(this.TimerOnElapsed, UpdateTimeMs, false);
            this._model = TotalPositionRow.Create(this._formatter);
            this._view = view;
            this._positions = positions;
            view.Attach(this, this._model, activator);

            this._settingsApplier = new ExtendedDeferredSettingsApplier<ITotalPositionRowControlSettingsFrontend>(
                this.ApplySettings, 
                this.OnSettingsPropertyChanged);
        }

        private void TimerOnElapsed()
        {
            // Each tick re-adds every position between StartUpdate and EndUpdate; when no
            // positions are present, the model still gets an empty start/end pass.
            this._model.StartUpdate();

            // The view is copied into a list first, so the loop runs over one snapshot. Items that
            // are not PositionRow are skipped.
            List<PositionRow> positionList = this._positions
                .OfType<PositionRow>()
                .ToList();
            
            foreach (var curr in positionList)
            {
                this._model.AddData(
                    curr.Currency,
                    curr.Qnty,
                    curr.Unreal,
                    curr.RealizedGross,
                    curr.Gross,
                    curr.Fees,
                    curr.Net,
                    curr.Best,
                    curr.LossFromTop,
                    curr.TotalQnty,
                    curr.UsedBuyingPower,
                    curr.GrossInTicks);
            }

            this._model.EndUpdate();
        }

        private void ApplySettings(
            ITotalPositionRowControlSettingsFrontend oldSettings,
            ITotalPositionRowControlSettingsFrontend newSettings)
        {
            _view.ApplySettings(newSettings);
            // A full apply refreshes the size units as well, so the formatter follows the new
            // settings along with the view.
            OnSizeUnitsSettingChanged(newSettings);
        }

        private void OnSettingsPropertyChanged(ITotalPositionRowControlSettingsFrontend settings, string propertyName)
        {
            // Only the SizeUnits property is handled per change; notifications for any other
            // property are ignored here.
            if (propertyName == Property.NameOf<ITotalPositionRowControlSettings, SizeUnits>(p => p.SizeUnits))
            {
                OnSizeUnitsSettingChanged(settings);
            }
        }

        private void OnSizeUnitsSettingChanged(ITotalPositionRowControlSettingsFrontend settings)
        {
            _formatter.SizeUnits = settings.SizeUnits;
        }

        public void HandleViewDestroyed()
        {
            _settingsApplier.Dispose();
            this._pulser.Stop();
            this._view.Detach();
        }

        public void HandleLoaded()
        {
            this._pulser.Start(true);
            _settingsApplier.StartForwarding();
        }

        /// <summary>
        /// The non-generic and generic SettingsApplier both return the same applier instance.
        /// </summary>
        ISettingsApplier ISettingsAware.SettingsApplier
        {
            get { return _settingsApplier; }
        }

        public ISettingsApplier<ITotalPositionRowControlSettingsFrontend> SettingsApplier
        {
            get { return _settingsApplier; }
        }
    }
}
