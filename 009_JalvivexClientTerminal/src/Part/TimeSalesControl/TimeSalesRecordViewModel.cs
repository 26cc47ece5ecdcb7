using System;
using System.Globalization;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Wpf.Converters;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.TimeSalesControl
{
	/// <summary>
	/// Время и продажи (запись)
	/// </summary>
	public class TimeSalesRecordViewModel : AutoNotifyBaseClass, IDisposable
	{
		#region Constants

		/// <summary>
		/// Формат представления времени
		/// </summary>
		private const string TimeFormat = @"hh\:mm\:ss";

		#endregion

		#region Cached properties

		/// <summary>
		/// Names are resolved once per type, so Refresh raises change notifications without
		/// evaluating an expression for every row.
		/// </summary>
		private static readonly string formattedBidSizeProperty = Property.NameOf<TimeSalesRecordViewModel, string>(m => m.FormattedBidSize);
		private static readonly string formattedAskSizeProperty = Property.NameOf<TimeSalesRecordViewModel, string>(m => m.FormattedAskSize);
		private static readonly string formattedBidPriceProperty = Property.NameOf<TimeSalesRecordViewModel, string>(m => m.FormattedBidPrice);
		private static readonly string formattedAskPriceProperty = Property.NameOf<TimeSalesRecordViewModel, string>(m => m.FormattedAskPrice);

		private static readonly string formattedMpSizeProperty = Property.NameOf<TimeSalesRecordViewModel, string>(m => m.FormattedMpSize);
		private static readonly string formattedMpPriceProperty = Property.NameOf<TimeSalesRecordViewModel, string>(m => m.FormattedMpPrice);

		/// <summary>
		/// Форматер цены
		/// </summary>
		private static readonly FormattablePriceToStringConverter priceConverter = new FormattablePriceToStringConverter();

		/// <summary>
		/// Форматер размера
		/// </summary>
		private static readonly FormattableSizeToStringConverter sizeConverter = new FormattableSizeToStringConverter();

		#endregion

		#region Private fields

		/// <summary>
		/// Отформатированный текст объёма сделки
		/// </summary>
		private string formattedMpSize;

		/// <summary>
		/// Отформатированный текст цены сделки
		/// </summary>
		private string formattedMpPrice;


		/// <summary>
		/// Форматер цен
		/// </summary>
		private readonly SizesPricesFormatter formatter;

		/// <summary>
		/// Является сделкой
		/// </summary>
		private readonly bool isPrint;

		/// <summary>
		/// Объём последней сделки
		/// </summary>
		private readonly long? sharesMpSize;

		/// <summary>
		/// Цена последней сделки
		/// </summary>
		private readonly double? mpSharePrice;

		/// <summary>
		/// Время последней сделки
		/// </summary>
		private readonly string formattedMpTime;


		/// <summary>
		/// Объём покупки по лучшей цене стакана
		/// </summary>
		private readonly long? sharesBidSize;

		/// <summary>
		/// Цена покупки по лучшей цене стакана
		/// </summary>
		private readonly double? bidSharePrice;

		/// <summary>
		/// Объём продажи по лучшей цене стакана
		/// </summary>
		private readonly long? sharesAskSize;

		/// <summary>
		/// Цена продажи по лучшей цене стакана
		/// </summary>
		private readonly double? askSharePrice;


		/// <summary>
		/// Отформатированный текст лучшего объёма покупки
		/// </summary>
		private string formattedBidSize;

		/// <summary>
		/// Отформатированный текст лучшего объёма продажи
		/// </summary>
		private string formattedAskSize;


		/// <summary>
		/// Отформатированный текст лучшей цены покупки
		/// </summary>
		private string formattedBidPrice;

		/// <summary>
		/// Отформатированный текст лучшей цены продажи
		/// </summary>
		private string formattedAskPrice;


		/// <summary>
		/// Отформатированный текст времени лучшей покупки
		/// </summary>
		private readonly string formattedBidTime;

		/// <summary>
		/// Отформатированный текст времени лучшей продажи
		/// </summary>
		private readonly string formattedAskTime;


		#endregion

		#region Public properties

		/// <summary>
		/// Категория
		/// </summary>
		public RecordCategory Category { get; private set; }

		/// <summary>
		/// Биржа где была проведена сделка
		/// </summary>
		public Exchange? MpExchange { get; private set; }

		/// <summary>
		/// Отформатированный размер сделки
		/// </summary>
		public string FormattedMpSize
		{
			get { return formattedMpSize; }
		}

		/// <summary>
		/// Ограничения с которыми была проведена сделка
		/// </summary>
		private readonly string mpCondition;

		#endregion

		#region Ctor

		/// <summary>
		/// Конструктор модели представления записи времени и продаж (сделки)
		/// </summary>
		/// <param name="formatter">Форматер цений</param>
		/// <param name="category">Категория записи</param>
		/// <param name="price">Цена сделки</param>
		/// <param name="size">Размер сделки</param>
		/// <param name="time">Время сделки</param>
		/// <param name="exchange">Биржа, на которую была выставлена заявка</param>
		/// <param name="condition">Ограницения</param>
		public TimeSalesRecordViewModel(SizesPricesFormatter formatter, RecordCategory category, double price, long size, DateTime time, Exchange exchange, string condition)
			: base()
		{
			// Every record keeps the formatter, so Refresh can re-format prices and sizes after
			// the formatter's settings change.
			this.formatter = formatter;

			// This flag chooses which half of the fields Refresh formats; the bid/ask fields stay
			// null on a trade record.
			isPrint = true;
			Category = category;
			MpExchange = exchange;
			mpSharePrice = price;
			sharesMpSize = size;
			mpCondition = condition;
			// Only the time of day is shown, so the date part is dropped. For example,
			// 14:05:09.750 gives "14:05:09", because the format has no fractional seconds.
			formattedMpTime = time.TimeOfDay.ToString(TimeFormat, CultureInfo.InvariantCulture);

			// Refresh fills the formatted text before any binding reads it; without this call the
			// price and size cells would start out null.
			Refresh();
		}

		/// <summary>
		/// Конструктор модели представления записи лучшего бида и аска
		/// </summary>
		/// <param name="formatter">Форматер цений</param>
		/// <param name="category">Категория записи</param>
		/// <param name="bidPrice">Бид - цена лучшей покупки</param>
		/// <param name="bidSize">Бид - размер лучшей покупки</param>
		/// <param name="bidTime">Бид - время лучшей покупки</param>
		/// <param name="askPrice">Аск - цена лучшей продажи</param>
		/// <param name="askSize">Аск - размер лучшей продажи</param>
		/// <param name="askTime">Аск - время лучшей продажи</param>
		public TimeSalesRecordViewModel(SizesPricesFormatter formatter, RecordCategory category, double bidPrice, long bidSize, TimeSpan bidTime, double askPrice, long askSize, TimeSpan askTime)
			: base()
		{
			this.formatter = formatter;

			// On a bid/ask record the trade fields stay null, and IsBidAsk depends on that.
			isPrint = false;
			Category = category;
			bidSharePrice = bidPrice;
			askSharePrice = askPrice;
			sharesBidSize = bidSize;
			sharesAskSize = askSize;
			// The time arrives as a TimeSpan, so no date is dropped here. A span of a day or more
			// still prints only its hours, minutes and seconds.
			formattedBidTime = bidTime.ToString(TimeFormat, CultureInfo.InvariantCulture);
			formattedAskTime = askTime.ToString(TimeFormat, CultureInfo.InvariantCulture);

			Refresh();
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Обновляет отформатированные цены и объёмы
		/// </summary>
		public void Refresh()
		{
			// Only the fields that belong to this kind of record are formatted and announced; the
			// others keep their null text.
			if (isPrint)
			{
				// The empty string is the converter parameter for every call in this method.
				formattedMpPrice = priceConverter.Convert(formatter.FormatPrice(mpSharePrice), "");
				formattedMpSize = sizeConverter.Convert(formatter.FormatSize(sharesMpSize), "");

				RaisePropertyChanged(formattedMpPriceProperty);
				RaisePropertyChanged(formattedMpSizeProperty);
			}
			else
			{
				formattedBidPrice = priceConverter.Convert(formatter.FormatPrice(bidSharePrice), "");
				formattedAskPrice = priceConverter.Convert(formatter.FormatPrice(askSharePrice), "");
				formattedBidSize = sizeConverter.Convert(formatter.FormatSize(sharesBidSize), "");
				formattedAskSize = sizeConverter.Convert(formatter.FormatSize(sharesAskSize), "");

				// The formatted values are already stored above, so a binding that reads them
				// after this notification sees the new text.
				RaisePropertyChanged(formattedBidSizeProperty);
				RaisePropertyChanged(formattedAskSizeProperty);
				RaisePropertyChanged(formattedBidPriceProperty);
				RaisePropertyChanged(formattedAskPriceProperty);
			}
		}

		/// <inheritdoc />
		public virtual void Dispose()
		{
		}

		#endregion

		#region Public items methods

		/// <summary>
		/// Является записью лучшего бид и аска
		/// </summary>
		public bool IsBidAsk
		{
			get
			{
				// This is true only for records made by the bid/ask constructor, because the trade
				// constructor always sets both fields. The flag is derived from the fields rather
				// than from isPrint.
				return MpExchange == null && mpSharePrice == null;
			}
		}

		/// <summary>
		/// Является сделкой на новом максимуме
		/// </summary>
		public bool IsPrintAtNewHigh
		{
			get
			{
				// The five new-high categories cover each position of the trade price against the
				// best bid and ask. A new category has to be added here, or its trades lose the
				// new-high background.
				return Category == RecordCategory.PrintNewHighAboveBestAsk ||
					   Category == RecordCategory.PrintNewHighAtBestAsk ||
					   Category == RecordCategory.PrintNewHighAtBestBid ||
					   Category == RecordCategory.PrintNewHighBelowBestBid ||
					   Category == RecordCategory.PrintNewHighInSpread;
			}
		}

		/// <summary>
		/// Является сделкой на новом минимуме
		/// </summary>
		public bool IsPrintAtNewLow
		{
			get
			{
				// These mirror the new-high categories; the two lists have to stay in step.
				return Category == RecordCategory.PrintNewLowAboveBestAsk ||
					   Category == RecordCategory.PrintNewLowAtBestAsk ||
					   Category == RecordCategory.PrintNewLowAtBestBid ||
					   Category == RecordCategory.PrintNewLowBelowBestBid ||
					   Category == RecordCategory.PrintNewLowInSpread;
			}
		}

		#endregion

		#region Bid-Ask


		/// <summary>
		/// Отформатированный размер бида
		/// </summary>
		public string FormattedBidSize
		{
			get { return formattedBidSize; }
		}

		/// <summary>
		/// Отформатированный размер аска
		/// </summary>
		public string FormattedAskSize
		{
			get { return formattedAskSize; }
		}

		/// <summary>
		/// Отформатированная цена бида
		/// </summary>
		public string FormattedBidPrice
		{
			get { return formattedBidPrice;}
		}

		/// <summary>
		/// Отформатированная цена аска
		/// </summary>
		public string FormattedAskPrice
		{
			get { return formattedAskPrice; }
		}

		/// <summary>
		/// Отформатированная цена
		/// </summary>
		public string FormattedMpPrice
		{
			get { return formattedMpPrice; }
		}

		/// <summary>
		/// Отформатированная время
		/// </summary>
		public string FormattedMpTime
		{
			get { return formattedMpTime; }
		}

		/// <summary>
		/// Отформатированная запись ограничений, если сделка с ограничениями
		/// </summary>
		public string FormattedMpCondition
		{
			get { return mpCondition; }
		}

		/// <summary>
		/// Отформатированное время для бида
		/// </summary>
		public string FormattedBidTime
		{
			get { return formattedBidTime; }
		}

		/// <summary>
		/// Отформатированное время для аска
		/// </summary>
		public string FormattedAskTime
		{
			get { return formattedAskTime; }
		}

		#endregion
	}
}
