/*
 * Exposes chart-form settings and a hide-all command to the order-settings panel. Instances come
 * from Create through the auto-notify proxy, and ApplySettings sets Settings.
 */
namespace Jalvivex.ClientTerminal.Part.ChartOrderSettingsControl
{
    using System;
    using System.Windows.Input;

    using Jalvivex.ClientTerminal.Part.ChartFormSciChart;
    using Jalvivex.ClientTerminal.Framework.AutoNotify;
    public class ChartOrderSettingsViewModel : AutoNotifyBaseClass, IDisposable
    {
        private readonly ChartOrderSettingsHideAllCommmand _command;

        public ChartOrderSettingsViewModel()
        {
            // The command receives this instance, and the same command object is returned by every
            // HideAllCommand read.
            _command = new ChartOrderSettingsHideAllCommmand(this);
        }

        public static ChartOrderSettingsViewModel Create()
        {
            return AutoNotifyPropertyChangedProxyCreator.Instance.Create<ChartOrderSettingsViewModel>();
        }

        /// <summary>
        /// Holds nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        public void ApplySettings(IChartFormSettingsFrontend settings)
        {
            Settings = settings;
        }

        public virtual ICommand HideAllCommand
        {
            get
            {
                return _command;
            }
        }

        public virtual IChartFormSettingsFrontend Settings { get; set; }
    }
}
