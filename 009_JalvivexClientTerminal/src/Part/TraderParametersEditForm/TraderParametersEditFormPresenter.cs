/*
 * Hosts the trader parameters edit control as a managed window for one trader and market, given
 * through the TraderId and Market parameters. The constructor checks both parameters and creates
 * the control presenter, which passes them to the control's view model. It also takes part in
 * settings persistence: the settings applier applies window placement and reports persist id
 * changes, and the view's Caption is set from the same parameters. IsSame lets the caller detect
 * an already open form for the same trader and market.
 */
namespace Jalvivex.ClientTerminal.Part.TraderParametersEditForm
{
    using Jalvivex.ClientTerminal.Framework.Settings.Applier;
    using Jalvivex.ClientTerminal.Framework.Hotkeys;
    using Jalvivex.ClientTerminal.Framework.Manager;
    using Jalvivex.ClientTerminal.Framework.Manager.Restrictions;
    using Jalvivex.ClientTerminal.Framework.Settings;
    using Jalvivex.ClientTerminal.Part.TraderParametersEditControl;
    using Jalvivex.Common.Utils;
    using Jalvivex.Config.Enums;
    using Framework;
    using System;
    using System.Collections.Generic;

    [IsRestrictedTo(RestrictionRules.IsManager)]
    [SettingsInstallerType(typeof(TraderParametersFormSettingsInstaller))]
    public sealed class TraderParametersEditFormPresenter
        : ManagedPresenterBase, ISettingsAwareWindow
    {
        /// <summary>
        /// These keys must both be present in the parameters dictionary; the constructor throws
        /// otherwise.
        /// </summary>
        public const string TraderIdParameterKey = "TraderId";
        public const string MarketParameterKey = "Market";
        public static string TraderParametersEditCategoryId = "TraderParametersEditCategoryId";

        /// <summary>
        /// Gives each instance a distinct persist id until settings supplying one are applied.
        /// </summary>
        private Guid uniqueId = Guid.NewGuid();

        private readonly ITraderParametersEditFormView view;

        private readonly SimpleSettingsApplier<TraderParametersEditFormSettings> settingsApplier;

        public TraderParametersEditFormPresenter(ITraderParametersEditFormView view, IHotkeyManager hotkeyManager,
            Dictionary<string, object> parameters = null)
            : base(view, parameters, hotkeyManager)
        {
            this.view = view;

            // Both keys are checked before any child control is touched, so a badly parameterized
            // form fails before any child presenter is created.
            if (!HasParameter(TraderIdParameterKey) || !HasParameter(MarketParameterKey))
            {
                throw new InvalidOperationException(
                    "Invalid parameters provided: one has to define \"Market\" and \"TraderId\" parameters to create the form");
            }

            this.settingsApplier = new SimpleSettingsApplier<TraderParametersEditFormSettings>(ApplySettings);

            // Caption is set before SetInitialParameters. Registering the child presenter ties its
            // lifetime to this form.
            var traderParameterEditControlPresenter = new TraderParametersEditControlPresenter(this.view.EditControl);
            this.view.ViewModel.Caption = Caption;
            traderParameterEditControlPresenter.SetInitialParameters(GetTraderId(), GetMarket());
            this.AddDisposablePresenter(traderParameterEditControlPresenter);
        }

        private void ApplySettings(TraderParametersEditFormSettings oldSettings, TraderParametersEditFormSettings newSettings)
        {
            // On the first apply oldSettings is null, so the old id is this instance's Guid. This
            // matches what PersistId returned before any settings existed.
            var oldPersistId = oldSettings != null ? oldSettings.PersistId : this.uniqueId.ToString();

            this.view.ApplySettings(newSettings.WindowSettings);

            // For example, with old id equal to the Guid and new settings carrying "X",
            // PersistIdChanged fires from the Guid to "X". The event is skipped when the id is
            // unchanged.
            if (newSettings.PersistId != oldPersistId)
            {
                this.RaisePersistIdChanged(oldPersistId, newSettings.PersistId, PersistIdChangeResponse.None);
            }
        }

        private void RaisePersistIdChanged(string oldpersistid, string newpersistid, PersistIdChangeResponse changeresponse)
        {
            this.PersistIdChanged.Raise(this, new SettingsIdChangedEventArgs(this, oldpersistid, newpersistid, changeresponse));
        }

        public event EventHandler<SettingsIdChangedEventArgs> PersistIdChanged;

        /// <summary>
        /// The trader id is compared case-insensitively and the market exactly. For example,
        /// "TRADER1" on market M matches an open "trader1" on M. Missing keys fall back to
        /// string.Empty and MajorMarkets.Unknown.
        /// </summary>
        public override bool IsSame(Dictionary<string, object> parameters)
        {
            return GetParameter(TraderIdParameterKey, string.Empty, parameters)?.ToLowerInvariant() ==
                   GetTraderId()?.ToLowerInvariant()
                   && GetParameter(MarketParameterKey, MajorMarkets.Unknown, parameters) == GetMarket();
        }

        private string GetTraderId()
        {
            return this.GetParameter(TraderIdParameterKey, string.Empty);
        }

        private MajorMarkets GetMarket()
        {
            return this.GetParameter(MarketParameterKey, MajorMarkets.Unknown);
        }

        public override object[] Additional
        {
            get { return new object[] { view }; }
        }

        public override string Caption
        {
            get { return string.Format("Trader parameters edit: {0}, {1}", GetTraderId(), GetMarket()); }
        }

        /// <summary>
        /// This form reports no window type.
        /// </summary>
        public override string WindowType
        {
            get { return null; }
        }

        public override event EventHandler CaptionChanged;

        /// <summary>
        /// The edit control's view model is disposed here before the base handling runs, which
        /// removes its subscription to the parameters provider.
        /// </summary>
        protected override void HandleViewDestroyed()
        {
            this.view.EditControl.ViewModel.Dispose();
            base.HandleViewDestroyed();
        }

        #region Settings interfaces impl

        public string PersistId
        {
            // Until settings are applied this returns the instance Guid; after that it returns the
            // applied settings' PersistId.
            get { return this.settingsApplier.Settings != null ? this.settingsApplier.Settings.PersistId : this.uniqueId.ToString(); }
        }

        public string CategoryId
        {
            get { return TraderParametersEditCategoryId; }
        }

        public event EventHandler<SettingsIdChangedEventArgs> CategoryChanged;

        public ISettingsApplier SettingsApplier
        {
            get { return this.settingsApplier; }
        }

        #endregion
    }
}
