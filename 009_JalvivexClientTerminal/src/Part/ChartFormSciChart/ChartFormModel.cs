/*
 * Shows or hides the settings panel and the order panel of a chart form, keeping both flags in a
 * ChartFormSettings object held by an ExtendedSettingsApplier. The getters read the applier's
 * current settings and return false while there are none; the setters write into those settings
 * only when the value differs. The applier calls ApplySettings when a settings object is applied
 * and OnSettingsPropertyChanged when one of its properties changes. Both paths copy the flag and
 * raise PropertyChanged for the matching model property so bindings refresh. Dispose releases the
 * applier.
 */
using System;
using System.Linq.Expressions;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.Common.Utils;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.ChartFormSciChart
{
    [Interceptor(typeof (AutoNotifyPropertyChangedInterceptor))]
    // ReSharper disable once PossibleInterfaceMemberAmbiguity
    public abstract class ChartFormModel : AutoNotifyBaseClass, IDisposable, ISettingsAware<ChartFormSettings>, ISettingsAware
    {
        /// <summary>
        /// Computed once and compared in OnSettingsPropertyChanged to recognise a change of
        /// SettingsPanelVisible, just as the OrderPanelVisible branch matches by nameof.
        /// </summary>
        private static readonly string settingsPanelVisiblePropertyName = 
            Property.NameOf<bool>(() => default (ChartFormSettings).SettingsPanelVisible);
        
        private readonly ExtendedSettingsApplier<ChartFormSettings> settingsApplier;

        public ChartFormModel()
        {
            settingsApplier =
                new ExtendedSettingsApplier<ChartFormSettings>(ApplySettings,
                    OnSettingsPropertyChanged);
        }

        public bool SettingsPanelVisible
        {
            get
            {
                return settingsApplier.Settings != null && settingsApplier.Settings.SettingsPanelVisible;
            }
            set
            {
                SetSettingsPanelVisible(value);
            }
        }

        public bool OrderPanelVisible
        {
            get { return settingsApplier.Settings != null && settingsApplier.Settings.OrderPanelVisible; }
            set { SetOrderPanelVisible(value); }
        }

        /// <summary>
        /// Unlike the getters, this reads Settings without a null check, so settings must have been
        /// applied before the property is set.
        /// </summary>
        private void SetOrderPanelVisible(bool value)
        {
            if (settingsApplier.Settings.OrderPanelVisible != value)
            {
                settingsApplier.Settings.OrderPanelVisible = value;
            }
        }

        private void SetSettingsPanelVisible(bool value)
        {
            if (settingsApplier.Settings.SettingsPanelVisible != value)
            {
                settingsApplier.Settings.SettingsPanelVisible = value;
            }
        }

        public virtual void Dispose()
        {
            settingsApplier.Dispose();
        }

        private void ApplySettings(ChartFormSettings oldSettings, ChartFormSettings newSettings)
        {
            UpdateSettingsPanelVisibleFromSettings(newSettings);
            UpdateOrderPanelVisibleFromSettings(newSettings);
        }

        /// <summary>
        /// Property names other than the two panel flags are ignored.
        /// </summary>
        private void OnSettingsPropertyChanged(ChartFormSettings settings, string propertyName)
        {
            if (propertyName == settingsPanelVisiblePropertyName)
            {
                UpdateSettingsPanelVisibleFromSettings(settings);
            }
            else if (propertyName == nameof(ChartFormSettings.OrderPanelVisible))
            {
                UpdateOrderPanelVisibleFromSettings(settings);
            }
        }

        private void UpdateOrderPanelVisibleFromSettings(ChartFormSettings settings)
        {
            // When settings is the applier's current object, the inequality check in the setter
            // finds nothing to write, but PropertyChanged is raised either way.
            SetOrderPanelVisible(settings.OrderPanelVisible);
            RaisePropertyChanged(nameof(OrderPanelVisible));
        }

        private void UpdateSettingsPanelVisibleFromSettings(ChartFormSettings settings)
        {
            SetSettingsPanelVisible(settings.SettingsPanelVisible);
            RaisePropertyChanged(() => SettingsPanelVisible);
        }

        ISettingsApplier ISettingsAware.SettingsApplier
        {
            get { return settingsApplier; }
        }

        public ISettingsApplier<ChartFormSettings> SettingsApplier
        {
            get { return settingsApplier; }
        }
    }
}
