/*
 * Holds the brushes, pens, fonts and horizontal layout used to draw each quote row of the level2
 * view. UpdateFromSettings builds the drawing resources and row metrics from a saved-settings
 * object. UpdateWidth splits the row into areas: volume text in the left half, price text in the
 * right half, and unrealized text in the last quarter. The constructor must call
 * UpdateFromSettings before UpdateWidth, because the layout reads TextMarginX. The
 * Get*FormattedText methods turn a number into single-line FormattedText plus a row-relative
 * origin, or into null when the text would not fit its area.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Jalvivex.ClientTerminal.Framework.Wpf.Services;
using DashStyle = System.Windows.Media.DashStyle;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
    /// <summary>
    ///     This class contains configuration settings for the dynamic level2 control
    /// </summary>
    public class DynamicLevel2ViewSettings
    {
        #region Fields

        /// <summary>
        /// Read only for its PriceFormat, which formats price and unrealized text.
        /// </summary>
        private readonly DynamicLevel2ControlViewModel model;
        /// <summary>
        /// When true, price text is limited to the third quarter of the width so the last quarter
        /// stays free for unrealized text; read by UpdatePricePlacement.
        /// </summary>
        private bool reservePlaceForUnrealizedText;

        /// <summary>
        /// Center X and allowed width of price text; recomputed by UpdatePricePlacement whenever
        /// the width or the reserve flag changes.
        /// </summary>
        private double priceTextCenter;
        private double priceTextMaxWidth;

        /// <summary>
        /// Left edge and allowed width of left-aligned volume text, set by UpdateWidth.
        /// </summary>
        private double volumeTextLeft;
        private double volumeTextMaxWidth;

        /// <summary>
        /// Center X and allowed width of unrealized text, which sits in the last quarter of the
        /// row.
        /// </summary>
        private double unrealizedTextCenter;
        private double unrealizedTextMaxWidth;

        #endregion

        #region Properties

        #region Culture info

        /// <summary>
        /// Invariant culture, so number formatting and text shaping do not depend on the machine's
        /// locale; "N0" gives 1234 as "1,234".
        /// </summary>
        public CultureInfo Culture { get; private set; }

        #endregion

        #region Colors

        public Typeface BasicFont { get; private set; }

        public Typeface OrderFont { get; private set; }

        public FontFamily FontFamily { get; private set; }

        public double FontSize { get; private set; }

        public Brush QuoteTextBrush { get; private set; }

        public Brush FreeAndSpreadPriceTextBrush { get; private set; }

        public Pen MarkedPriceLevelLinePen { get; private set; }

        public Brush AskQuoteBrush { get; private set; }

        public Brush BidQuoteBrush { get; private set; }

        public Brush BestAskQuoteBrush { get; private set; }

        public Brush BestBidQuoteBrush { get; private set; }

        public Brush HighlightedQuoteBrush { get; private set; }

        public Pen UnderDropHighlightingBorderPen { get; private set; }

        public Brush SpreadBackgroundBrush { get; private set; }

        public Brush FreeLevelBackgroundBrush { get; private set; }

        public Brush VolumeBarFill { get; private set; }

        public Brush OwnOrderQuoteBrush { get; private set; }


        #endregion

        #region Sizes and boundaries 

        /// <summary>
        /// Row height in whole pixels, derived from the measured height of a digit plus the
        /// vertical text margin.
        /// </summary>
        public double QuoteHeight { get; private set; }

        #endregion

        #region Horizontal grid 

        public bool ShowPriceGrid { get; private set; }

        public double Grid1Step { get; private set; }

        public double Grid2Step { get; private set; }

        public Pen HGridLine2Pen { get; private set; }

        public Pen HGridLine1Pen { get; private set; }

        #endregion

        #region Volume and order part

        public double QuoteVolumePartWidth { get; private set; }

        #endregion

        #region Unrealized part

        public double UnrealizedAreaFromX { get; private set; }

        public double UnrealizedAreaToX { get; private set; }

        public Brush UnrealizedFill { get; private set; }

        #endregion

        #region Order size part

        public double QuoteBuyOrderWidth { get; private set; }


        public double QuoteSellOrderWidth { get; private set; }

        #endregion

        #region Text position

        public double TextTopOffset { get; private set; }

        public double TextMarginX { get; private set; }

        public double TextMarginY { get; private set; }

        public double VolumeBarMarginY { get; private set; }

        public int MinVolumeSizeToFillAllTheSpace { get; private set; }

        public double TextMinWidth { get; private set; }

        /// <summary>
        /// The only property with a public setter; copied from the settings' auto-centering
        /// percentage on each UpdateFromSettings.
        /// </summary>
        public int PercentsForCentering { get; set; }

        #endregion

        #region Control width

        public double ControlWidth { get; private set; }

        #endregion

        #endregion



        /// <summary>
        /// Defaults must be set first: UpdateFromSettings measures text with Culture, and
        /// UpdateWidth then uses the TextMarginX it loaded.
        /// </summary>
        public DynamicLevel2ViewSettings(IDynamicLevel2ControlSettingsFrontend settings, double controlWidth, DynamicLevel2ControlViewModel model)
        {
            this.model = model;

            Culture = CultureInfo.InvariantCulture;
            ShowPriceGrid = false;
            Grid1Step = 100;
            Grid2Step = 200;

            UpdateFromSettings(settings);
            UpdateWidth(controlWidth);
        }



        public void UpdateFromSettings(IDynamicLevel2ControlSettingsFrontend savedSettings)
        {
            FontFamily = savedSettings.BasicFont.WpfFontFamily;
            FontSize = savedSettings.BasicFont.SizeInPoints;

            // The grid pens are fixed and do not come from the saved settings.
            HGridLine1Pen = new Pen(Brushes.Silver, 2);
            HGridLine2Pen = new Pen(Brushes.DarkGray, 3);
            
            QuoteTextBrush = BrushManager.GetSolidColorBrush(savedSettings.TextColor);
            FreeAndSpreadPriceTextBrush = BrushManager.GetSolidColorBrush(savedSettings.FreeAndSpreadPriceTextColor);

            // WPF scales dash arrays by pen thickness, so with thickness 2 this draws 2-pixel
            // dashes with 4-pixel gaps.
            MarkedPriceLevelLinePen = new Pen(BrushManager.GetSolidColorBrush(savedSettings.MarkedPriceLevelLineColor), 2) { DashStyle = new DashStyle(new[] { 1.0, 2.0 }, 0) };

            OwnOrderQuoteBrush = BrushManager.GetSolidColorBrush(savedSettings.OwnOrderQuoteColor);

            FreeLevelBackgroundBrush = BrushManager.GetSolidColorBrush(savedSettings.FreeLevelBackgroudColor);
            SpreadBackgroundBrush = BrushManager.GetSolidColorBrush(savedSettings.SpreadBackgroudColor);

            AskQuoteBrush = BrushManager.GetSolidColorBrush(savedSettings.AskColor);
            BidQuoteBrush = BrushManager.GetSolidColorBrush(savedSettings.BidColor);
            BestAskQuoteBrush = BrushManager.GetSolidColorBrush(savedSettings.BestAskColor);
            BestBidQuoteBrush = BrushManager.GetSolidColorBrush(savedSettings.BestBidColor);

            HighlightedQuoteBrush = BrushManager.GetSolidColorBrush(savedSettings.HighlightColor);
            UnderDropHighlightingBorderPen = new Pen(BrushManager.GetSolidColorBrush(savedSettings.UnderDropHighlightedBorderColor), 1.0);

            VolumeBarFill = BrushManager.GetSolidColorBrush(savedSettings.VolumeBarColor);
            VolumeBarMarginY = savedSettings.VolumeBarMarginY;

            TextMarginX = savedSettings.TextMarginX;
            TextMarginY = savedSettings.TextMarginY;

            BasicFont = new Typeface(savedSettings.BasicFont.WpfFontFamily, savedSettings.BasicFont.WpfFontStyle, savedSettings.BasicFont.WpfFontWeight, FontStretches.Normal);
            OrderFont = new Typeface(savedSettings.OrderFont.WpfFontFamily, savedSettings.OrderFont.WpfFontStyle, savedSettings.OrderFont.WpfFontWeight, FontStretches.Normal);

            // A single digit is measured once here to derive the row height, the vertical text
            // offset and the minimum text width.
            var formattedText = new FormattedText("8", Culture, FlowDirection.LeftToRight, BasicFont, FontSize, QuoteTextBrush);

            // Ink height plus the margin above and below, rounded up; for example, extent 9.3 and
            // margin 2 give Ceiling(13.3) = 14.
            QuoteHeight = Math.Ceiling(formattedText.Extent + TextMarginY * 2);
            // Baseline minus Extent is the empty space above the digit's ink, so subtracting it
            // places the top of the ink exactly at TextMarginY; for example, margin 2, baseline 12
            // and extent 9 give an offset of -1.
            TextTopOffset = TextMarginY - (formattedText.Baseline - formattedText.Extent);

            // One digit's minimum width, scaled by 1.4.
            TextMinWidth = formattedText.MinWidth * 1.4;

            MinVolumeSizeToFillAllTheSpace = savedSettings.MinVolumeSizeToFillAllTheSpace;

            PercentsForCentering = savedSettings.AutoCenteringPercents;

            UnrealizedFill = BrushManager.GetSolidColorBrush(savedSettings.UnrealizedAreaColor);
        }

        /// <summary>
        /// Recomputes every horizontal boundary from the width. For a width of 400: volume text
        /// runs from TextMarginX to 200, order widths are 50 each, the unrealized area runs from
        /// 200 to 400, and unrealized text is centered at 350 with width 100.
        /// </summary>
        public void UpdateWidth(double controlWidth)
        {
            ControlWidth = controlWidth;

            QuoteVolumePartWidth = controlWidth * 1.0/2.0;

            QuoteBuyOrderWidth = QuoteSellOrderWidth = controlWidth * 1.0/8.0;

            var volumeTextBegin = TextMarginX;
            var volumeTextEndX = controlWidth * 1.0 / 2.0;

            volumeTextLeft = volumeTextBegin;
            volumeTextMaxWidth = volumeTextEndX - volumeTextBegin;

            // Must follow the ControlWidth assignment, because UpdatePricePlacement derives its
            // values from ControlWidth.
            UpdatePricePlacement();

            UnrealizedAreaFromX = controlWidth * 1.0/2.0;
            UnrealizedAreaToX = controlWidth;

            var unrealizedTextEndX = controlWidth;
            var unrealizedTextBeginX = controlWidth * 3.0/4.0;

            unrealizedTextCenter = (unrealizedTextBeginX + unrealizedTextEndX)/2;
            unrealizedTextMaxWidth = (unrealizedTextEndX - unrealizedTextBeginX);
        }

        /// <summary>
        /// Volume is written as a grouped integer, left-aligned from the left margin, and dropped
        /// if it is wider than the left half.
        /// </summary>
        public void GetVolumeFormattedText(long volume, out FormattedText formattedText, out Point origin)
        {
            GetFormattedText(volume, "N0", TextAlignment.Left, volumeTextMaxWidth, volumeTextLeft, out formattedText, out origin);
        }

        public void GetPriceFormattedText(double price, out FormattedText formattedText, out Point origin)
        {
            GetFormattedText(price, model.PriceFormat, TextAlignment.Center, priceTextMaxWidth, priceTextCenter, out formattedText, out origin);
        }

        public void GetUnrealizedFormattedText(double price, out FormattedText formattedText, out Point origin)
        {
            GetFormattedText(price, model.PriceFormat, TextAlignment.Center, unrealizedTextMaxWidth, unrealizedTextCenter, out formattedText, out origin);
        }

        /// <summary>
        /// A max width of 0 turns off the fit check, so the size text is always produced,
        /// right-aligned to end TextMarginX before the right edge; the returned width lets the
        /// caller know how much space the text takes.
        /// </summary>
        public double GetOrderSizeFormattedText(long size, out FormattedText formattedText, out Point origin)
        {
            GetFormattedText(size, "N0", TextAlignment.Right, 0, ControlWidth - TextMarginX, out formattedText, out origin);
            return formattedText?.Width ?? 0;
        }

        /// <summary>
        /// The value is formatted with the given format and Culture on one line. No MaxTextWidth is
        /// set, so WPF aligns the text relative to the origin X: text starts at it when
        /// left-aligned, is centered on it, or ends at it when right-aligned.
        /// </summary>
        private void GetFormattedText(double price, string format, TextAlignment alignment, 
                                      double textMaxWidth, double textOriginX, out FormattedText formattedText, out Point origin)
        {
            formattedText = new FormattedText(
                price.ToString(format, Culture),
                Culture,
                FlowDirection.LeftToRight,
                BasicFont,
                FontSize,
                QuoteTextBrush)
                            {
                                MaxLineCount = 1,
                                TextAlignment = alignment
                            };

            // Text wider than its area is not clipped; it is returned as null with a default
            // origin, so the caller draws nothing. A max width of 0 or less skips this check.
            if (textMaxWidth > 0 && (formattedText.Width > textMaxWidth))
            {
                formattedText = null;
                origin = new Point();
                return;
            }

            // Y is always TextTopOffset, which is relative to the top of the row; the caller
            // supplies the row position.
            origin = new Point(textOriginX, TextTopOffset);
        }

        /// <summary>
        /// Changes take effect at once: the price center and width are recomputed for the current
        /// ControlWidth.
        /// </summary>
        public void SetReservePlaceForUnrealizedText(bool reservePlaceForUnrealized)
        {
            reservePlaceForUnrealizedText = reservePlaceForUnrealized;
            UpdatePricePlacement();
        }

        private void UpdatePricePlacement()
        {
            // The price area always starts at the middle of the row. It ends at three quarters of
            // the width when unrealized text is reserved, otherwise at the full width; for a width
            // of 400 that gives center 250 and width 100, or center 300 and width 200.
            var textBegin = ControlWidth * 1.0/2.0;
            double textEndX;

            if (reservePlaceForUnrealizedText)
            {
                textEndX = ControlWidth * 3.0/4.0;
            }
            else
            {
                textEndX = ControlWidth;
            }

            priceTextCenter = (textBegin + textEndX) / 2;
            priceTextMaxWidth = (textEndX - textBegin);
        }
    }
}
