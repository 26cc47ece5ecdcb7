using System;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Enums;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.Common.Utils;
using NLog;

namespace Jalvivex.ClientTerminal.Part.TickerPanel
{
	/// <summary>
	/// Class with the logic around the <see cref="TickerPanel"/>.
	/// </summary>
	public class TickerPanelPresenter : ITickerPanelObserver, IDisposablePresenter, ITickerPanelPresenter
	{
		static readonly Logger logger = LogManager.GetCurrentClassLogger();

		readonly ITickerPanelView view;
		/// <summary>
		/// When true, symbols that SetTickerInternal rejects raise no events.
		/// </summary>
		readonly bool doNotPropagateInvalidSymbols;

		/// <summary>
		/// Flag used to avoid ticker changed event be raised.
		/// </summary>
		bool ignoreTickerChange;

		/// <summary>
		/// Constructs a new <see cref="TickerPanelPresenter"/> with a provided view instance.
		/// </summary>
		/// <param name="view">View to be used with the presenter.</param>
		/// <param name="doNotPropagateInvalidSymbols">Skip event raising for invalid symbols.</param>
		public TickerPanelPresenter(ITickerPanelView view, bool doNotPropagateInvalidSymbols = false)
		{
			this.view = view;
			this.doNotPropagateInvalidSymbols = doNotPropagateInvalidSymbols;

			view.Init(this);
		}

		public bool HasDifferentTicker(string testTicker)
		{
			return view.ViewModel.Ticker != testTicker;
		}

		public void SetTicker(string newTicker)
		{
			// Calls made while TickerChanged or TickerChangedOnEnter listeners run are dropped, so
			// a listener setting the symbol back here does not loop.
			if (ignoreTickerChange)
				return;
			if (newTicker == view.ViewModel.Ticker)
				return;
			SetTickerInternal(newTicker);
		}

		public string CurrentTicker => view.ViewModel.Ticker;

		/// <summary>
		/// Only SameAsPrevious and UnknownMarket are rejections. A symbol missing from the list
		/// still returns None.
		/// </summary>
		TickerRejectReason SetTickerInternal(string newTicker, bool ignoreDuplicate = false)
		{
			string currentTicker = view.ViewModel.Ticker;
			// Assigned before the checks, so the view shows the symbol even when it is rejected.
			view.ViewModel.Ticker = newTicker;
			if (newTicker == currentTicker && !ignoreDuplicate)
			{
				logger.Debug("Ticker {0} hasn't been changed", newTicker);
				return TickerRejectReason.SameAsPrevious;
			}

			if (view.ViewModel.ValidateTicker(newTicker) == TickerValidationResult.UnknownMarket)
			{
				logger.Debug("Ticker {0} isn't valid", newTicker);
				return TickerRejectReason.UnknownMarket;
			}

			logger.Info("Ticker changed from {0} to {1}", currentTicker, newTicker);
			return TickerRejectReason.None;
		}

		/// <summary>
		/// Event executed when the ticker associated to some workspace changed.
		/// </summary>
		public event Action<string> TickerChanged;
		
		/// <summary>
		/// Event executed when the ticker associated to some workspace changed.
		/// </summary>
		public void HandleTickerChanged(string newTicker)
		{
			if (newTicker == view.ViewModel.Ticker)
				return;
			
			if (SetTickerInternal(newTicker) != TickerRejectReason.None && doNotPropagateInvalidSymbols)
				return;
			
			// Copy taken so a listener unsubscribing during the call cannot null the event between
			// the check and the call.
			var copy = TickerChanged;
			if (copy != null)
			{
				// The flag is restored to its previous value, so nested scopes unwind correctly.
				using (new IgnoreTickerChange(this))
				{
					copy(newTicker);
				}
			}
		}

		/// <summary>
		/// Event executed when the ticker associated to some workspace changed.
		/// </summary>
		public void HandleTickerChangedOnEnter(string newTicker)
		{
			// Enter passes ignoreDuplicate, so an unchanged symbol is still validated and raised
			// again.
			if (SetTickerInternal(newTicker, true) != TickerRejectReason.None && doNotPropagateInvalidSymbols)
				return;

			var copy = TickerChangedOnEnter;
			if (copy != null)
			{
				using (new IgnoreTickerChange(this))
				{
					copy(newTicker);
				}
			}
		}

		public event Action<string> TickerChangedOnEnter;

		/// <summary>
		/// Show an error on the ticker control.
		/// </summary>
		/// <param name="message">Message to be shown with the tooltip.</param>
		/// <param name="errorLevel">Level of the error to be shown.</param>
		public void OverrideErrors(LocalizedString message, ErrorLevel errorLevel)
		{
			view.ViewModel.OverrideErrors(message, errorLevel);
		}

		public bool TickerInputFocused => view.InputFocused;

		public void FocusTickerInput(char? appendChar = null)
		{
			view.FocusTickerInput(appendChar);
		}

		public void HandleViewDestroyed()
		{
			view.Dispose();
		}

		/// <summary>
		/// Sets ignoreTickerChange for the duration of a using block.
		/// </summary>
		private class IgnoreTickerChange : IDisposable
		{
			private readonly TickerPanelPresenter presenter;
			private readonly bool previousValue;

			public IgnoreTickerChange(TickerPanelPresenter presenter)
			{
				this.presenter = presenter;
				previousValue = presenter.ignoreTickerChange;
				presenter.ignoreTickerChange = true;
			}

			public void Dispose()
			{
				presenter.ignoreTickerChange = previousValue;
			}
		}
	}
}
