/*
 * Holds one display row of a Level 2 grid. It copies values from a Level2Record and the control
 * settings, and picks a background color by the chosen color scheme. The class is abstract, so
 * instances come from a proxy built by AutoNotifyPropertyChangedProxyCreator. UpdateBy changes
 * properties only when their values differ. It raises change notices by hand for the computed
 * formatted size and price, and does the same when the shared formatter asks for a redraw. Dispose
 * must be called to unsubscribe from the formatter, whose events otherwise keep each row
 * referenced.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Wpf.Services;
using Jalvivex.Common.Utils;
using System.Collections.Generic;

namespace Jalvivex.ClientTerminal.Part.Level2Control.WpfLevel2View
{
    public abstract class WpfLevel2RowViewModel : AutoNotifyBaseClass
    {
        /// <summary>
        /// Cached names for the computed properties, which have no setters and so need explicit
        /// notifications.
        /// </summary>
        private static readonly string formattableSizePropertyName = Property.NameOf((WpfLevel2RowViewModel x) => x.FormattableSize);
        private static readonly string formattablePricePropertyName = Property.NameOf((WpfLevel2RowViewModel x) => x.FormattablePrice);

        private readonly SizesPricesFormatter formatter;

        private string market;
        private double price;
        private long size;
        private DateTime time;
        /// <summary>
        /// Starts true so a freshly created row stays hidden until its first UpdateBy.
        /// </summary>
        private bool invisible = true;

        /// <summary>
        /// The last applied colors, compared on each update so brushes are replaced only when a
        /// color actually changes.
        /// </summary>
        private Color backgroundColor;
        private Color fontColor;

        public WpfLevel2RowViewModel(SizesPricesFormatter formatter)
        {
            this.formatter = formatter;
            formatter.RedrawSizesAndVolumesRequired += OnFormatterRedrawSizesAndVolumesRequired;
            formatter.RedrawPricesRequired += OnFormatterRedrawPricesRequired;
        }

        public static WpfLevel2RowViewModel Create(SizesPricesFormatter formatter)
        {
            return AutoNotifyPropertyChangedProxyCreator.Instance.Create<WpfLevel2RowViewModel>(new object[] { formatter });
        }

        public void Dispose()
        {
            formatter.RedrawSizesAndVolumesRequired -= OnFormatterRedrawSizesAndVolumesRequired;
            formatter.RedrawPricesRequired -= OnFormatterRedrawPricesRequired;
        }

        public virtual string Market
        {
            get { return market; }
            protected set { market = value; }
        }

        public virtual double Price
        {
            get { return price; }
            protected set { price = value; }
        }

        public virtual long Size
        {
            get { return size; }
            protected set { size = value; }
        }

        public virtual DateTime Time
        {
            get { return time; }
            protected set { time = value; }
        }

        public virtual bool Invisible
        {
            get { return invisible; }
            protected set { invisible = value; }
        }

        public virtual Level2Record Level2Record { get; protected set; }

        public virtual Brush BackgroundBrush { get; protected set; }

        public virtual Brush FontBrush { get; protected set; }

        public virtual Typeface BasicFont { get; protected set; }

        public virtual FontStyle BasicFontStyle { get; protected set; }

        public virtual FontWeight BasicFontWeight { get; protected set; }

        /// <summary>
        /// Formatted from the size field on each read, so it changes whenever Size is updated or
        /// the formatter's rules change.
        /// </summary>
        public FormattableSize FormattableSize { get { return formatter.FormatSize(size); } }

        public FormattablePrice FormattablePrice { get { return formatter.FormatPrice(price); } }

        public void Hide()
        {
            Invisible = true;
            Level2Record = null;
        }

        public void UpdateBy(long maxSize, Level2Record modelRow, ILevel2ControlSettingsFrontend settings)
        {
            // Null settings hide the row instead of drawing it with defaults.
            if (settings == null)
            {
                Hide();
                return;
            }

            Level2Record = modelRow;
            // Order rows are hidden when ShowOrders is off, and every other row is shown.
            Invisible = (!settings.ShowOrders) && Level2Record.IsOrderRecord;

            // The backing fields are compared so setters, and any notifications they raise, fire
            // only for real changes.
            if (market != modelRow.FeedId)
            {
                Market = modelRow.FeedId;
            }

            if (size != modelRow.Size)
            {
                Size = modelRow.Size;
                RaisePropertyChanged(formattableSizePropertyName);
            }

            if (price != modelRow.Price)
            {
                Price = modelRow.Price;
                RaisePropertyChanged(formattablePricePropertyName);
            }

            if (time != modelRow.Time)
            {
                Time = modelRow.Time;
            }

            // The color is recomputed on every update because it depends on maxSize and the
            // scheme, not only on the record.
            var color = CalculateColor(maxSize, modelRow, settings);
            if (backgroundColor != color)
            {
                backgroundColor = color;
                BackgroundBrush = BrushManager.GetSolidColorBrush(color);
            }

            var fontColorCandidate = settings.FontColor;
            if (fontColor != fontColorCandidate)
            {
                fontColor = fontColorCandidate;
                FontBrush = BrushManager.GetSolidColorBrush(fontColorCandidate);
            }

            // The typeface is rebuilt only when the family, style or weight differ, and its
            // stretch is always Normal.
            if (BasicFont == null
                || !settings.Font.WpfFontFamily.Equals(BasicFont.FontFamily)
                || settings.Font.WpfFontStyle != BasicFont.Style
                || settings.Font.WpfFontWeight != BasicFont.Weight)
            {
                BasicFont = new Typeface(settings.Font.WpfFontFamily, settings.Font.WpfFontStyle, settings.Font.WpfFontWeight, FontStretches.Normal);
                BasicFontStyle = BasicFont.Style;
                BasicFontWeight = BasicFont.Weight;
            }
        }

        private void OnFormatterRedrawSizesAndVolumesRequired(object sender, EventArgs eventArgs)
        {
            RaisePropertyChanged(formattableSizePropertyName);
        }

        private void OnFormatterRedrawPricesRequired(object sender, EventArgs eventArgs)
        {
            RaisePropertyChanged(formattablePricePropertyName);
        }

        private static Color CalculateColor(long maxSize, Level2Record level2Record, ILevel2ControlSettingsFrontend settings)
        {
            if (settings == null)
            {
                // Null settings give white, and a null record gives the settings' default color.
                return Colors.White;
            }

            if (level2Record == null)
            {
                return settings.DefaultColor;
            }

            switch (settings.ColorScheme)
            {
                case ColorScheme.SimpleScheme:
                    switch (level2Record.LevelType)
                    {
                        case Level2LevelType.Bid:
                            // In the simple scheme, the best level on each side gets its own
                            // color.
                            return level2Record.IsBestLevel ? settings.BestBidColor : settings.BidColor;
                        case Level2LevelType.Ask:
                            return level2Record.IsBestLevel ? settings.BestAskColor : settings.AskColor;
                    }
                    // A level type other than Bid or Ask falls through to the default color.
                    break;
                case ColorScheme.PriceLevels:
                    IList<Level2BackColorItem> priceLevelItems = settings.PriceLevelItems;
                    if (priceLevelItems == null || priceLevelItems.Count == 0)
                    {
                        return settings.DefaultColor;
                    }

                    // Colors repeat in cycles over the price level number. With 3 items, level 4
                    // uses item 1.
                    return priceLevelItems[level2Record.PriceLevelNumber % priceLevelItems.Count].BackColor;

                case ColorScheme.AbsoluteHeatMap:
                    // The absolute heat map measures size against a fixed threshold from settings,
                    // while the relative one uses the maxSize passed in.
                    return CalculateHeatMapColor(settings.HeatMapThresHold, level2Record, settings);

                case ColorScheme.RelativeHeatMap:
                    return CalculateHeatMapColor(maxSize, level2Record, settings);
            }

            return settings.DefaultColor;
        }

        private static Color CalculateHeatMapColor(long maxSize, Level2Record level2Record, ILevel2ControlSettingsFrontend settings)
        {
            var size = level2Record.Size;

            // A size or maximum of zero or less gives the pale color, and a size at or above the
            // maximum gives the saturated one.
            if (size <= 0 || maxSize <= 0)
            {
                return level2Record.LevelType == Level2LevelType.Bid ? settings.BidPaleColor : settings.AskPaleColor;
            }

            if (size >= maxSize)
            {
                return level2Record.LevelType == Level2LevelType.Bid ? settings.BidSaturatedColor : settings.AskSaturatedColor;
            }

            // The ratio is rounded to two decimals, so size 300 against a maximum of 1000 gives
            // 0.3.
            var coeff = Math.Round(((double) size) / maxSize, 2);
            if (level2Record.LevelType == Level2LevelType.Bid)
            {
                return CalculateColorBetween(settings.BidPaleColor, settings.BidSaturatedColor, coeff);
            }

            return CalculateColorBetween(settings.AskPaleColor, settings.AskSaturatedColor, coeff);
        }

        /// <summary>
        /// Converts settings colors of type System.Drawing.Color into a WPF Color. Each channel,
        /// alpha included, is blended separately.
        /// </summary>
        private static Color CalculateColorBetween(System.Drawing.Color color1, System.Drawing.Color color2, double coeff)
        {
            return Color.FromArgb(
                CalculatePartBetween(color1.A, color2.A, coeff),
                CalculatePartBetween(color1.R, color2.R, coeff),
                CalculatePartBetween(color1.G, color2.G, coeff),
                CalculatePartBetween(color1.B, color2.B, coeff)
            );
        }

        private static byte CalculatePartBetween(byte x1, byte x2, double coeff)
        {
            // The cast truncates the result. Example: x1 200, x2 50 and coeff 0.33 give 200 - 49.5
            // = 150.5, which becomes 150.
            return (byte) (x1 + ((x2 - x1) * coeff));
        }
    }
}
