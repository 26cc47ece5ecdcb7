/*
 * Exposes the shared level 2 form settings to the settings form as flat properties, each reading
 * from and writing to the attached Level2FormSettings or its static and dynamic sub-settings.
 * Until Attach is called, getters return fixed fallbacks and setters do nothing. Attach snapshots
 * the first settings it receives so Revert can roll changes back. Any property change on the
 * settings makes the view model re-raise change for all ten properties. The class is abstract with
 * virtual members and is instantiated through AutoNotifyPropertyChangedProxyCreator, as
 * MainTabViewModel does.
 */
using System;
using System.Windows;
using Jalvivex.Config.Reader.Impl.Base;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Part.Level2Control;
using Jalvivex.ClientTerminal.Part.Level2Form;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Castle.Core;
using Castle.DynamicProxy;
using SciChart.Charting.Common.Helpers;
using Level2Type = Jalvivex.ClientTerminal.Part.Level2Form.Level2Type;
using Jalvivex.ClientTerminal.Part.DynamicLevel2Control;

namespace Jalvivex.ClientTerminal.Part.SettingsForm.ViewModels
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class Level2SettingsViewModel : AutoNotifyBaseClass
    {
        /// <summary>
        /// Snapshot taken on the first Attach only and applied by Revert; it stays null until
        /// Attach succeeds once.
        /// </summary>
        private Framework.Settings.ISettingsSnapshot defaultSettings;
        private Level2FormSettings settings;

        protected Level2SettingsViewModel()
        {
        }

        /// <summary>
        /// Level 2 type, @see Level2Type
        /// </summary>
        public virtual Level2Type Level2Type
        {
            // Returns Unset when no settings are attached. The other properties fall back the same
            // way, to Shares, AbsoluteHeatMap, 0 or false.
            get { return (this.settings != null) ? this.settings.Type : Level2Type.Unset; }
            set
            {
                if (this.settings != null)
                    this.settings.Type = value;
            }
        }

        /// <summary>
        /// Size units, @see SizeUnits
        /// </summary>
        public virtual SizeUnits SizeUnits
        {
            get { return (this.settings != null) ? this.settings.StaticLevel2Settings.SizeUnits : SizeUnits.Shares; }
            set
            {
                if (this.settings != null)
                    this.settings.StaticLevel2Settings.SizeUnits = value;
            }
        }

        /// <summary>
        /// Level2 Color Scheme, @see ColorScheme
        /// </summary>
        public virtual ColorScheme ColorScheme
        {
            get
            {
                return (this.settings != null) ? this.settings.StaticLevel2Settings.ColorScheme : ColorScheme.AbsoluteHeatMap;
            }
            set
            {
                if (this.settings != null)
                {
                    this.settings.StaticLevel2Settings.ColorScheme = value;
                }
            }
        }


        /// <summary>
        /// Orders with size less then HeatmapThreshold will not be painted with chroma
        /// </summary>
        public virtual int HeatmapThreshold
        {
            get { return (this.settings != null) ? this.settings.StaticLevel2Settings.HeatMapThresHold : 0; }
            set
            {
                if (this.settings != null)
                    this.settings.StaticLevel2Settings.HeatMapThresHold = value;
            }
        }

        /// <summary>
        /// Centering percents for Level2
        /// </summary>
        public virtual int CenteringPercents
        {
            // CenteringPercents and MinVolumeSizeToFillAllTheSpace write to the dynamic level 2
            // settings. The rest go to the static settings or to the form settings itself.
            get { return (this.settings != null) ? this.settings.DynamicLevel2Settings.AutoCenteringPercents : 0; }
            set
            {
                if (this.settings != null)
                    this.settings.DynamicLevel2Settings.AutoCenteringPercents = value;
            }
        }

        /// <summary>
        /// Minimum size of order to fill all the space in Dynamic Level2
        /// </summary> 
        public virtual int MinVolumeSizeToFillAllTheSpace
        {
            get { return (this.settings != null) ? this.settings.DynamicLevel2Settings.MinVolumeSizeToFillAllTheSpace : 0; }
            set
            {
                if (this.settings != null)
                    this.settings.DynamicLevel2Settings.MinVolumeSizeToFillAllTheSpace = value;
            }
        }

        /// <summary>
        /// Send order by clicking Enter flag
        /// </summary>
        public virtual bool SendOrderByEnter
        {
            // The short-circuit && gives false without touching settings when none is attached.
            get { return (this.settings != null) && this.settings.SendOrderWithEnter; }
            set
            {
                if (this.settings != null)
                    this.settings.SendOrderWithEnter = value;
            }
        }

        /// <summary>
        /// Edit symbol with letters flag
        /// </summary>
        public virtual bool LettersEditTicker
        {
            get { return (this.settings != null) && this.settings.LettersEditTicker; }
            set
            {
                if (this.settings != null)
                    this.settings.LettersEditTicker = value;
            }
        }

        /// <summary>
        /// Flag that sets order description visibility
        /// </summary>
        public virtual bool ShowOrderDescription
        {
            get { return (this.settings != null) && this.settings.StaticLevel2Settings.ShowOrders; }
            set
            {
                if (this.settings != null)
                    this.settings.StaticLevel2Settings.ShowOrders = value;
            }
        }

        /// <summary>
        /// Flag that makes numpad edit the quantity
        /// </summary>
        public virtual bool IsNumpadEditsQty
        {
            get { return (this.settings != null) && this.settings.IsNumpadEditsQty; }
            set
            {
                if (this.settings != null)
                    this.settings.IsNumpadEditsQty = value;
            }
        }

        /// <summary>
        /// Attaches view model to mapped settings instance
        /// </summary>
        public void Attach(ISettings settings)
        {
            // Accepts only Level2FormSettings. Anything else, including null, throws before any
            // field changes, so a failed call leaves the previous attachment in place.
            var level2Settings = settings as Level2FormSettings;
            if (level2Settings == null)
            {
                throw new InvalidOperationException(GetType() + ".Attach() accepts only Level2ControlSettings");
            }

            // save defaults first to be able to roll back
            if (this.settings == null)
            {
                // On the first attach, capture the original values for Revert. Later attaches keep
                // this first snapshot, so after attaching a second instance, Revert writes the
                // first instance's values into it.
                this.defaultSettings = SettingsSnapshot.Get(settings);
            }
            else
            {
                // Unhooks the previous instance so its changes no longer refresh this view model.
                // Attaching the same instance twice unhooks and then rehooks it, leaving one
                // subscription.
                this.settings.PropertyChanged -= OnSettingsPropertyChanged;
            }

            this.settings = level2Settings;
            this.settings.PropertyChanged += OnSettingsPropertyChanged;
            // Pushes the new values to bindings right away.
            this.UpdateProperties();
        }

        /// <summary>
        /// Copies the snapshot back into the attached settings. Throws if Attach has never
        /// succeeded, because defaultSettings is still null.
        /// </summary>
        public void Revert()
        {
            this.defaultSettings.Apply(this.settings);
        }

        /// <summary>
        /// Any property change on the settings, from this view model's own setters or from
        /// elsewhere, refreshes every exposed property, since the changed name is not inspected.
        /// </summary>
        private void OnSettingsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.UpdateProperties();
        }

        /// <summary>
        /// Raises change for all ten exposed properties. A property added above must also be listed
        /// here to refresh when the settings change.
        /// </summary>
        private void UpdateProperties()
        {
            RaisePropertyChanged(() => Level2Type);
            RaisePropertyChanged(() => SizeUnits);
            RaisePropertyChanged(() => ColorScheme);
            RaisePropertyChanged(() => HeatmapThreshold);
            RaisePropertyChanged(() => SendOrderByEnter);
            RaisePropertyChanged(() => LettersEditTicker);
            RaisePropertyChanged(() => ShowOrderDescription);
            RaisePropertyChanged(() => IsNumpadEditsQty);
            RaisePropertyChanged(() => CenteringPercents);
            RaisePropertyChanged(() => MinVolumeSizeToFillAllTheSpace);
		}
    }
}
