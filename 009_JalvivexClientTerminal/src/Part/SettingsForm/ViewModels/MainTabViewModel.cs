/*
 * Groups the all-windows and level 2 settings view models for the main settings tab. The
 * constructor creates both through the property-change proxy creator. Attach looks up their
 * settings in the settings manager and attaches them, then creates RevertCommand, which reverts
 * both children.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Conflicts;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Utils;
using Castle.Core;
using SciChart.Charting.Common.Helpers;
using SciChart.Charting.Visuals.Annotations;
namespace Jalvivex.ClientTerminal.Part.SettingsForm.ViewModels
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class MainTabViewModel : AutoNotifyBaseClass
    {
        private AllWindowsSettingsViewModel allWindowsSettings;
        private Level2SettingsViewModel level2Settings;

        protected MainTabViewModel( )
        {
            this.allWindowsSettings = AutoNotifyPropertyChangedProxyCreator.Instance.Create<AllWindowsSettingsViewModel>( );
            this.level2Settings = AutoNotifyPropertyChangedProxyCreator.Instance.Create<Level2SettingsViewModel>( );
        }


        /// <summary>
        /// Null until Attach runs, so the view gets a working command only after the RevertCommand
        /// change raised there.
        /// </summary>
        public ICommand RevertCommand { get; private set; }
        public virtual AllWindowsSettingsViewModel AllWindowsSettings
        {
            get { return this.allWindowsSettings; }
            set
            {
                this.allWindowsSettings = value;
                RaisePropertyChanged(() => AllWindowsSettings);
            }
        }

        /// <summary>
        /// The setter only swaps the instance and notifies; it does not attach it. Attach and
        /// Revert act on whichever instance the field holds at that time.
        /// </summary>
        public virtual Level2SettingsViewModel Level2Settings
        {
            get { return this.level2Settings; }
            set
            {
                this.level2Settings = value;
                RaisePropertyChanged(() => Level2Settings);
            }
        }

        /// <summary>
        /// Attaches view models to the corresponding settings instances
        /// </summary>
        public void Attach(ISettingsManager settingsManager)
        {
            this.allWindowsSettings.Attach(settingsManager.GetSettings(typeof(Framework.Manager.Views.CloseMinimizeManager), null, "CloseMinimizeManager"));
            // Level2Settings.Attach throws InvalidOperationException unless the settings returned
            // for the AllLevel2 key are Level2FormSettings; in that case RevertCommand is not
            // created.
            this.level2Settings.Attach(settingsManager.GetSettings(typeof(Part.Level2Form.Level2FormPresenter), null, "AllLevel2"));
            this.RevertCommand = new ActionCommand(Revert);
            RaisePropertyChanged(() => AllWindowsSettings);
            RaisePropertyChanged(() => Level2Settings);
            RaisePropertyChanged(() => RevertCommand);
        }

        private void Revert()
        {
            allWindowsSettings.Revert();
            level2Settings.Revert();
        }
    }
}
