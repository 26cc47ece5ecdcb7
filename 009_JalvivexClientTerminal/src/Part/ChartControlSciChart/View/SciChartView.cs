/*
 * A base WPF user control that owns a chart view model created on the control's dispatcher.
 * Top-row number keys 1–8 switch the chart interval through the view model's settings manager.
 * Settings passed in before the Loaded event are held back, then replayed once loading completes.
 * Attach hands a presenter to the view model, and Dispose disposes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View
{
    public abstract class SciChartView : UserControl, ISciChartView, IDisposable
    {
        private readonly SciChartViewModel viewModel;
        private bool isLoaded;
        private IChartSettingsFrontend preLoadSettings;

        protected SciChartView()
        {
            // Passing this control's Dispatcher ties the view model to the UI thread that owns the
            // control.
            this.viewModel = SciChartViewModel.Create(this.Dispatcher);
            this.Loaded += OnLoaded;
            this.KeyDown += OnKeyDown;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Handled is set first and only the default branch clears it, so keys other than D1–D8
            // keep routing to other handlers.
            e.Handled = true;
            switch (e.Key)
            {
                case Key.D1:
                    this.ViewModel.SettingsManager.Interval = Common.Transport.Tcp.Messages.Data.ChartIntervals.Min1;
                    break;

                case Key.D2:
                    this.ViewModel.SettingsManager.Interval = Common.Transport.Tcp.Messages.Data.ChartIntervals.Min5;
                    break;

                case Key.D3:
                    this.ViewModel.SettingsManager.Interval = Common.Transport.Tcp.Messages.Data.ChartIntervals.Min15;
                    break;

                case Key.D4:
                    this.ViewModel.SettingsManager.Interval = Common.Transport.Tcp.Messages.Data.ChartIntervals.Min30;
                    break;

                case Key.D5:
                    this.ViewModel.SettingsManager.Interval = Common.Transport.Tcp.Messages.Data.ChartIntervals.Hour;
                    break;

                case Key.D6:
                    this.ViewModel.SettingsManager.Interval = Common.Transport.Tcp.Messages.Data.ChartIntervals.Day;
                    break;

                case Key.D7:
                    this.ViewModel.SettingsManager.Interval = Common.Transport.Tcp.Messages.Data.ChartIntervals.Week;
                    break;

                case Key.D8:
                    this.ViewModel.SettingsManager.Interval = Common.Transport.Tcp.Messages.Data.ChartIntervals.Month;
                    break;

                default:
                    e.Handled = false;
                    break;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // isLoaded is set before the replay so that ApplySettings takes its direct branch
            // instead of buffering the settings again; the view model's OnLoaded runs before those
            // settings reach it.
            this.isLoaded = true;
            this.viewModel.OnLoaded();
            if (this.preLoadSettings != null)
            {
                this.ApplySettings(this.preLoadSettings);
                this.preLoadSettings = null;
            }
        }

        public SciChartViewModel ViewModel => this.viewModel;
        public void Attach(IChartControlPresenter presenter) { this.viewModel.Presenter = presenter; }

        public void ApplySettings(IChartSettingsFrontend settings)
        {
            if (!this.isLoaded)
            {
                // Only the latest call is kept: a second call before loading overwrites the first,
                // and a null value means nothing is replayed.
                this.preLoadSettings = settings;
            }
            else
            {
                this.viewModel.Settings = settings;
            }
        }

        /// <summary>
        /// Virtual so derived views can add their own cleanup.
        /// </summary>
        public virtual void Dispose() { this.viewModel.Dispose(); }
    }
}
