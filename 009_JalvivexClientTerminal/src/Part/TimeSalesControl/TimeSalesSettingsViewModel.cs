using System;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Config.Reader.Impl.Base;
using Color = System.Drawing.Color;

namespace Jalvivex.ClientTerminal.Part.TimeSalesControl
{
	/// <summary>
	/// Настройки времени и продаж
	/// </summary>
	[Castle.Core.Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public abstract class TimeSalesSettingsViewModel : AutoNotifyBaseClass
	{
		private readonly IDisposable settingsPropertyChangedSubscriptionControl;

		/// <summary>
		/// Настройки времени и продаж
		/// </summary>
		private readonly TimeSalesControlSettings settings;

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="settings">Настройки время и продаж</param>
		protected TimeSalesSettingsViewModel(TimeSalesControlSettings settings)
		{
			this.settings = settings;

			// Settings changes are throttled, so a burst of edits within 50 ms raises a single
			// refresh. Only the last event in the burst gets through.
			var handlerStream = Observable
				.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
					h => settings.PropertyChanged += h,
					h => settings.PropertyChanged -= h)
				.Throttle(TimeSpan.FromMilliseconds(50));

			// Throttle delivers the refresh on a timer thread, not on the thread that changed the
			// settings.
			settingsPropertyChangedSubscriptionControl = handlerStream.Subscribe(args => UpdateSettings());

			// The bindings are refreshed once at construction, so they don't wait for the first
			// settings change.
			UpdateSettings();
		}

		/// <summary>
		/// Основной шрифт
		/// </summary>
		public StorableFont DefaultFont
		{
			// Each accessor returns null while there are no settings, so the view falls back to
			// its own defaults.
			get { return settings?.Font; }
		}

		/// <summary>
		/// Вычисляемый размер шрифта
		/// </summary>
		public float? FontSize
		{
			get
			{
				if (settings == null)
				{
					return null;
				}

				// The point size is turned into WPF units (1/96 inch). For example, 12pt gives 16.
				var converter = new FontSizeConverter();
				// A null settings value is handled above, but a null Font would throw here.
				var convertedValue = (converter.ConvertFrom(settings.Font.SizeInPoints + "pt"));
				return convertedValue == null ? (float?)null : Convert.ToSingle(convertedValue);
			}
		}

		/// <summary>
		/// Вычисляемый стиль текта
		/// </summary>
		public FontStyle? FontStyle
		{
			get { return settings?.Font.WpfFontStyle; }
		}

		/// <summary>
		/// Толщина текста
		/// </summary>
		public FontWeight? FontWeight
		{
			get { return settings?.Font.WpfFontWeight; }
		}

		/// <summary>
		/// Фоновый цвет
		/// </summary>
		public StorableColor? DefaultPrintBackground
		{
			get { return settings?.DefaultPrintBackground; }
		}

		/// <summary>
		/// Фоновый цвет для биды и аска
		/// </summary>
		public StorableColor? DefaultBidAskBackground
		{
			get { return settings?.DefaultBidAskBackground; }
		}

		/// <summary>
		/// Текст цены возрастающей покупки
		/// </summary>
		public StorableColor? IncreasingBidForeground
		{
			get { return settings?.IncreasingBidForeground;}
		}

		/// <summary>
		/// Текст цены возрастающей продажи
		/// </summary>
		public StorableColor? IncreasingAskForeground
		{
			get { return settings?.IncreasingAskForeground; }
		}

		/// <summary>
		/// Текст цены убывающей покупки
		/// </summary>
		public StorableColor? DecreasingBidForeground
		{
			get { return settings?.DecreasingBidForeground; }
		}

		/// <summary>
		/// Текст цены убывающей продажи
		/// </summary>
		public StorableColor? DecreasingAskForeground
		{
			get { return settings?.DecreasingAskForeground; }
		}

		/// <summary>
		/// Текст цены одинаковой или не изменившейся покупки
		/// </summary>
		public StorableColor? FlatBidAskForeground
		{
			get { return settings?.FlatBidAskForeground; }
		}

		/// <summary>
		/// Фоновый цвет - обновлённый минимум
		/// </summary>
		public StorableColor? PrintAtNewLowBackground
		{
			get { return settings?.PrintAtNewLowBackground; }
		}

		/// <summary>
		/// Фоновый цвет - обновлённый максимум
		/// </summary>
		public StorableColor? PrintAtNewHighBackground
		{
			get { return settings?.PrintAtNewHighBackground; }
		}

		/// <summary>
		/// Сделка при лучшей продаже
		/// </summary>
		public StorableColor? PrintAtBestAskForeground
		{
			get { return settings?.PrintAtBestAskForeground; }
		}

		/// <summary>
		/// Сделка при лучшей покупке
		/// </summary>
		public StorableColor? PrintAtBestBidForeground
		{
			get { return settings?.PrintAtBestBidForeground; }
		}

		/// <summary>
		/// Сделка в спреде
		/// </summary>
		public StorableColor? PrintInSpreadForeground
		{
			get { return settings?.PrintInSpreadForeground; }
		}

		/// <summary>
		/// Сделка при продаже выше лучшей
		/// </summary>
		public StorableColor? PrintAboveBestAskForeground
		{
			get { return settings?.PrintAboveBestAskForeground; }
		}

		/// <summary>
		/// Сделка при покупке ниже лучшей
		/// </summary>
		public StorableColor? PrintBelowBestBidForeground
		{
			get { return settings?.PrintBelowBestBidForeground; }
		}

		/// <summary>
		/// Вычисляемый цвет шрифта для биды и аска относительно фона 
		/// </summary>
		public StorableColor? DefaultBidAskForeground
		{
			get
			{
				if (!DefaultBidAskBackground.HasValue) return null;
				// Dark text is used on a light background and light text on a dark one. White
				// (255,255,255) gives about 0.996, so its text is black; navy (0,0,128) gives
				// about 0.036, so its text is white.
				return (GetLuminance(DefaultBidAskBackground.Value) > 0.5 ? Color.Black : Color.White);
			}
		}

		/// <summary>
		/// Вычисляемый цвет шрифта сделок относительно фона 
		/// </summary>
		public StorableColor? DefaultPrintForeground
		{
			get
			{
				if (DefaultPrintBackground == null) return null;
				return (GetLuminance(DefaultPrintBackground.Value) > 0.5 ? Color.Black : Color.White);
			}
		}

		/// <summary>
		/// Освобождает подписчиков на события специальной модели представления для настроек времени и продаж
		/// </summary>
		public void Dispose()
		{
			// This detaches the handler from the settings object; without it the settings keep
			// this view model alive.
			settingsPropertyChangedSubscriptionControl.Dispose();
		}

		/// <summary>
		/// Обновляет все свойства настроек
		/// </summary>
		private void UpdateSettings()
		{
			// Every property is raised, because one settings change can affect any of them. The
			// computed foreground colours depend on the background properties.
			this.RaisePropertyChanged(() => DefaultFont);
			this.RaisePropertyChanged(() => FontSize);
			this.RaisePropertyChanged(() => FontStyle);
			this.RaisePropertyChanged(() => FontWeight);
			this.RaisePropertyChanged(() => DefaultBidAskBackground);
			this.RaisePropertyChanged(() => DefaultPrintBackground);
			this.RaisePropertyChanged(() => PrintAtNewLowBackground);
			this.RaisePropertyChanged(() => PrintAtNewHighBackground);
			this.RaisePropertyChanged(() => IncreasingBidForeground);
			this.RaisePropertyChanged(() => IncreasingAskForeground);
			this.RaisePropertyChanged(() => DecreasingBidForeground);
			this.RaisePropertyChanged(() => DecreasingAskForeground);
			this.RaisePropertyChanged(() => FlatBidAskForeground);
			this.RaisePropertyChanged(() => DefaultBidAskForeground);
			this.RaisePropertyChanged(() => PrintAtBestAskForeground);
			this.RaisePropertyChanged(() => PrintAtBestBidForeground);
			this.RaisePropertyChanged(() => PrintInSpreadForeground);
			this.RaisePropertyChanged(() => PrintAboveBestAskForeground);
			this.RaisePropertyChanged(() => PrintBelowBestBidForeground);
			this.RaisePropertyChanged(() => DefaultPrintForeground);
		}

		/// <summary>
		/// Получение яркости.
		/// sRGB (IEC 61966-2-1) weights  http://en.wikipedia.org/wiki/Grayscale
		/// </summary>
		/// <param name="c">Цвет фона</param>
		/// <returns>Яркость фона</returns>
		private double GetLuminance(Color c)
		{
			// The channels are divided by 256, so the result lies in [0, 1). Pure white gives
			// about 0.996, not 1.
			return 0.2126 * c.R / 256 + 0.7152 * c.G / 256 + 0.0722 * c.B / 256;
		}
	}
}
