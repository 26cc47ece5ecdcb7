/*
 * Hosts a price ladder as a WPF ContentControl whose content is a QuotesPileView built from the
 * incoming settings. The settings applier calls back when the whole settings object is replaced or
 * when a single property changes. Both callbacks move to the UI thread, update the shared
 * DynamicLevel2ViewSettings and rebuild the pile. The first applied settings create the settings
 * object, the pile, the mouse selector and the drag-drop manager, and resize, hover and click
 * handling only take effect after that. A click is hit-tested against the pile and raised again as
 * PriceLevelClicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Part.Level2Control;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
	public class DynamicLevel2ControlView : ContentControl, IDynamicLevel2ControlView, ISettingsAware<IDynamicLevel2ControlSettingsFrontend>
	{
		#region Fields

		private readonly ExtendedSettingsApplier<IDynamicLevel2ControlSettingsFrontend> settingsApplier;
		private readonly DynamicLevel2ControlViewModel viewModel;
		/// <summary>
		/// Created by the first settings apply and updated in place afterwards. The pile and its
		/// rows read their geometry and brushes from this same instance.
		/// </summary>
		private DynamicLevel2ViewSettings controlSettings;
		/// <summary>
		/// Set at the end of Initialize. Resize events that arrive earlier are ignored because
		/// stock does not exist yet.
		/// </summary>
		private bool initialized;
		private MouseSelector selector;
		private QuotesPileView stock;

		#endregion

		#region Initialization

		public DynamicLevel2ControlView()
		{
			VerticalAlignment = VerticalAlignment.Stretch;
			HorizontalAlignment = HorizontalAlignment.Stretch;
			ClipToBounds = true;

			// ApplySettings receives a whole settings object; OnSettingsPropertyChanged receives a
			// single changed property.
			settingsApplier = new ExtendedSettingsApplier<IDynamicLevel2ControlSettingsFrontend>(ApplySettings, OnSettingsPropertyChanged);
			viewModel = DynamicLevel2ControlViewModel.Create(new WpfDispatcherProvider(Dispatcher));
		}

		#endregion

		#region Redraw

		private void UpdateWidth()
		{
			if (controlSettings == null) {return;}

			controlSettings.UpdateWidth(ActualWidth);
		}

		/// <summary>
		/// Width goes into the settings before the pile rebuilds, so the recreated rows take their
		/// widths from the current ActualWidth. The height set afterwards then trims or extends the
		/// row set to fit.
		/// </summary>
		private void Rebuild()
		{
			UpdateWidth();

			stock.Rebuild();
			stock.SetHeight(ActualHeight);
		}

		/// <summary>
		/// Height is always passed to the pile, width only when it changed. The final Rebuild
		/// recreates every row so that each one picks up the new geometry.
		/// </summary>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			if (!initialized)
				return;

			stock.SetHeight(ActualHeight);

			if (sizeInfo.WidthChanged)
			{
				UpdateWidth();
			}

			stock.Rebuild();
		}

		#endregion

		#region IDynamicLevel2ControlView implementation

		public void Center()
		{
			stock.Rebuild();
		}

		public void Attach(IDynamicLevel2ControlObserver observer)
		{
			/* Do nothing (this control supposed be used as simple standalone) */
		}

		/// <summary>
		/// Unsubscribes the pile from the model and from per-frame rendering before disposing the
		/// view model that they share.
		/// </summary>
		public void Destroy()
		{
			settingsApplier.Dispose();
			stock.DetachModel();
			viewModel.Dispose();
		}

		public event EventHandler<PriceLevelClickedEventArgs> PriceLevelClicked;

		public IDynamicLevel2ControlViewModel ViewModel
		{
			get { return viewModel; }
		}

		public void CenterView()
		{
			Center();
		}

		protected virtual void RaisePriceLevelClicked(PriceLevelClickedEventArgs e)
		{
			EventUtil.Raise(PriceLevelClicked, this, e);
		}

		#endregion

		#region Event Handling

		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);

			if (stock == null)
				return;

			// The position is taken relative to the pile because the row lookup works in the
			// pile's own coordinates.
			var pointInside = e.GetPosition(stock);
			var quoteView = stock.GetQuoteLineViewByCoord(ref pointInside);

			if (quoteView == null)
				return;

			var priceLevelInfo = new PriceLevelInfo(quoteView.Model);

			var mouseClickEvent = MouseClickEvent.From(e);
			var lastClickedButton = MouseClickEvent.GetLastClickedButton(e);

			var priceLevelClickEvent = new PriceLevelClickedEventArgs(priceLevelInfo, mouseClickEvent, lastClickedButton);

			RaisePriceLevelClicked(priceLevelClickEvent);

			if (priceLevelClickEvent.Handled)
			{
				// Подавляем событие, если в него что-то вхомно
				e.Handled = true;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// selector exists only after Initialize; mouse movement earlier is ignored.
			if (selector != null)
				selector.Highlight(e.GetPosition);

			base.OnMouseMove(e);
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			if (selector != null)
				selector.Hide();

			base.OnMouseLeave(e);
		}

		#endregion

		#region Settings

		/// <summary>
		/// Moved to the UI thread because it creates and changes visuals. Rebuild runs after either
		/// branch so that the rows show the new settings.
		/// </summary>
		private void ApplySettings(IDynamicLevel2ControlSettingsFrontend oldSettings, IDynamicLevel2ControlSettingsFrontend newSettings)
		{
			UIControlMultithreadingUpdates.ExecuteInUIThread(this, delegate
			{
				// The first settings build the view tree; later applies update and rebuild it.
				if (controlSettings == null)
				{
					Initialize(newSettings);
				}
				else
				{
					controlSettings.UpdateFromSettings(newSettings);
				}

				Rebuild();
			});
		}

		private void OnSettingsPropertyChanged(IDynamicLevel2ControlSettingsFrontend settings, string propertyName)
		{
			UIControlMultithreadingUpdates.ExecuteInUIThread(this, delegate
			{
				controlSettings.UpdateFromSettings(settings);
				Rebuild();
			});
		}

		/// <summary>
		/// The view model serves both as the quotes model for the pile and as the drag-drop
		/// manager's model, and the pile is passed twice to DragDropManager. Assigning Content puts
		/// the pile into the visual tree.
		/// </summary>
		private void Initialize(IDynamicLevel2ControlSettingsFrontend settings)
		{
			controlSettings = new DynamicLevel2ViewSettings(settings, ActualWidth, viewModel);

			stock = new QuotesPileView(controlSettings, viewModel);
			selector = new MouseSelector(stock);
			stock.DragDropTester = new DragDropManager(stock, viewModel, stock);
			Content = stock;
			InvalidateVisual();

			initialized = true;
		}

		#endregion

		ISettingsApplier ISettingsAware.SettingsApplier
		{
			get { return settingsApplier; }
		}

		/// <summary>
		/// This property and the explicit ISettingsAware property return the same applier instance.
		/// </summary>
		public ISettingsApplier<IDynamicLevel2ControlSettingsFrontend> SettingsApplier
		{
			get { return settingsApplier; }
		}
	}
}
