/*
 * Exposes the colors and font of an order table as flat, bindable properties that read live from a
 * wrapped OrdersControlSettings object. The constructor subscribes to that object's
 * PropertyChanged event. Any change there, whatever property it names, raises change notifications
 * for all seventeen exposed properties, so a bound view re-reads all of them. FontSize converts
 * the stored point size into WPF units through FontSizeConverter. Until Unsubscribe is called, the
 * wrapped settings keep this object reachable through the event handler.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using Castle.Core;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.OrderTableControl
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class OrderTableControlSettings : AutoNotifyBaseClass
    {
        /// <summary>
        /// Nothing is copied out of this object; every getter below reads from it at the moment it
        /// is called.
        /// </summary>
        private readonly OrdersControlSettings settings;

        protected OrderTableControlSettings(OrdersControlSettings settings)
        {
            this.settings = settings;
            this.settings.PropertyChanged += this.OnSettingsPropertyChanged;
        }

        /// <summary>
        /// Removes the only subscription this class makes. After this call, changes to the wrapped
        /// settings no longer reach this object's listeners.
        /// </summary>
        public void Unsubscribe()
        {
            this.settings.PropertyChanged -= this.OnSettingsPropertyChanged;
        }

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs on whatever thread the wrapped settings raise PropertyChanged on, because
            // nothing here dispatches to another thread.
            this.UpdateSettings();
        }

        /// <summary>
        /// This list has to name every exposed property. A property left out would keep showing its
        /// old value in bindings until some other refresh reaches it.
        /// </summary>
        private void UpdateSettings()
        {
            this.RaisePropertyChanged(() => this.BuySideColor);
            this.RaisePropertyChanged(() => this.ShortSideColor);
            this.RaisePropertyChanged(() => this.SellSideColor);
            this.RaisePropertyChanged(() => this.AcceptedOrderColor);
            this.RaisePropertyChanged(() => this.RejectedOrderColor);
            this.RaisePropertyChanged(() => this.CanneledOrderColor);
            this.RaisePropertyChanged(() => this.CanneledPartOrderColor);
            this.RaisePropertyChanged(() => this.FilledOrderColor);
            this.RaisePropertyChanged(() => this.PartiallyFilledOrderColor);
            this.RaisePropertyChanged(() => this.TriggeredOrderColor);
            this.RaisePropertyChanged(() => this.BackgroundColor);
            this.RaisePropertyChanged(() => this.DefaultColor);
            this.RaisePropertyChanged(() => this.SelectionColor);
            this.RaisePropertyChanged(() => this.DefaultFont);
            this.RaisePropertyChanged(() => this.FontSize);
            this.RaisePropertyChanged(() => this.FontStyle);
            this.RaisePropertyChanged(() => this.FontWeight);
        }

        public StorableColor? BuySideColor => this.settings?.BuySideColor;
        public StorableColor? ShortSideColor => this.settings?.ShortSideColor;
        public StorableColor? SellSideColor => this.settings?.SellSideColor;
        public StorableColor? AcceptedOrderColor => this.settings?.AcceptedOrderColor;
        public StorableColor? RejectedOrderColor => this.settings?.RejectedOrderColor;
        public StorableColor? CanneledOrderColor => this.settings?.CanneledOrderColor;
        public StorableColor? CanneledPartOrderColor => this.settings?.CanneledPartOrderColor;
        public StorableColor? FilledOrderColor => this.settings?.FilledOrderColor;
        public StorableColor? PartiallyFilledOrderColor => this.settings?.PartiallyFilledOrderColor;
        public StorableColor? TriggeredOrderColor => this.settings?.TriggeredOrderColor;
        public StorableColor? DefaultColor => this.settings?.DefaultColor;
        public StorableColor? BackgroundColor => this.settings?.BackgroundColor;
        public StorableColor? SelectionColor => this.settings?.SelectionColor;
        public StorableFont DefaultFont => this.settings?.Font;

        public float? FontSize
        {
            get
            {
                if (this.settings == null)
                {
                    return null;
                }

                // Adds a pt suffix to the stored point size so WPF's FontSizeConverter converts it
                // to device-independent units at 96 per inch. For example, 12 pt becomes 12 × 96 /
                // 72 = 16.
                var convertFromString = new FontSizeConverter().ConvertFrom($"{this.settings.Font.SizeInPoints}pt");
                var fontSize = default(float?);
                // A null conversion result leaves FontSize null rather than zero. Otherwise the
                // boxed double is narrowed to float.
                if (convertFromString != null)
                {
                    fontSize = (float)Convert.ToDouble(convertFromString);
                }

                return fontSize;
            }
        }

        /// <summary>
        /// FontStyle and FontWeight are null only when settings is null; otherwise they come from
        /// the stored font's WPF style and weight.
        /// </summary>
        public FontStyle? FontStyle => this.settings?.Font.WpfFontStyle;

        public FontWeight? FontWeight => this.settings?.Font.WpfFontWeight;
    }
}
