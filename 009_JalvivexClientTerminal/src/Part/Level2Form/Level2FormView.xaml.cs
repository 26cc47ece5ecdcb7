/*
 * A WPF window that hosts a Level2 form, with a view model bound to the window's own dispatcher.
 * It hands its child controls to callers through getter methods. It also passes settings on to the
 * base window, the view model and the link settings view. Key presses go to an attached observer,
 * which sends orders, edits the ticker or sets the quantity. Attach and ApplySettings must both
 * run before any key press or control load, because those handlers read observer and curSettings
 * without a null check. Detach disposes the view model.
 */
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Part.InfoPanelControl;
using Jalvivex.ClientTerminal.Part.Level1Control;
using Jalvivex.ClientTerminal.Part.Level1Control.WpfLevel1View;
using Jalvivex.ClientTerminal.Part.Level2.Level1BidAskControl;
using Jalvivex.ClientTerminal.Part.PositionRowControl;
using Jalvivex.ClientTerminal.Part.SendOrderControl.WpfSendOrderControl;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.ClientTerminal.Part.TickerPanel;
using System.Windows;
using System.Windows.Input;

namespace Jalvivex.ClientTerminal.Part.Level2Form
{
	public partial class Level2WpfFormView : SettingsAwareWpfWindow, ILevel2FormView
	{
		readonly Level2WpfFormViewModel viewModel;
		Level2FormSettings curSettings;
		ILevel2FormObserver observer;

		public Level2WpfFormView()
		{
			// The view model wraps this window's Dispatcher and is built before
			// InitializeComponent, so the readonly field is set before the XAML content is
			// created.
			viewModel = Level2WpfFormViewModel.Create(new WpfDispatcherProvider(Dispatcher));
			this.InitializeComponent();
		}

		public Level2WpfFormViewModel ViewModel
		{
			get { return viewModel; }
		}

		public void Attach(ILevel2FormObserver level2FormObserver)
		{
			observer = level2FormObserver;
		}

		public void ApplySettings(Level2FormSettings settings)
		{
			// OnKeyDown reads its shortcut flags from this stored copy on every key press.
			curSettings = settings;
			base.ApplySettings(settings.WindowSettings);
			viewModel.ApplySettings(settings);

			LinkSettingsView.ViewModel.SelectedPersistId = settings.PersistId;
			// Every form uses the fixed category "AllLevel2", while the persist id comes from that
			// form's settings.
			LinkSettingsView.ViewModel.SelectedCategoryId = "AllLevel2";
		}

		public void Detach()
		{
			// Only the view model is released here, and the observer reference is kept.
			viewModel.Dispose();
		}

		#region Implementation of ILevel2FormView

		public ITickerPanelView GetTickerControl()
		{
			return TickerPanel;
		}

		public SendOrderControlView GetSendOrderControl()
		{
			return SendOrderControl;
		}

		public ILevel1ControlView GetLevel1Control()
		{
			return Level1Control;
		}

		public IPositionRowControlView GetPositionRowControl()
		{
			return PositionControl;
		}

		public InfoPanelControlWpfView GetInfoPanelControl()
		{
			return InfoPanel;
		}

        public Jalvivex.ClientTerminal.CustomControl.LinkerControl.LinkerControlView GetLinkerControl()
        {
            return LinkerControlView;
        }

		public Level1BidAskControlView GetLevel1BidAskControl()
		{
			return BidAskGridPlaceholder;
		}

		#region Implementation of ILevel2FormView

		public void ChangeLevel2Control(Level2Type type)
		{
			viewModel.ChangeLevel2Control(type);
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			// While the account field has focus, no shortcut runs, so typed keys reach that field.
			if(GetSendOrderControl().IsAccountFocused)
				return;

			var key = KeyUtil.GetWinForms(e);

			// Enter is checked first, so sending the order wins over the ticker and quantity
			// shortcuts.
			if(curSettings.SendOrderWithEnter && (key == System.Windows.Forms.Keys.Return))
			{
				observer.SendCurrentOrder();
				e.Handled = true;
				return;
			}

			var modifiers = key & System.Windows.Forms.Keys.Modifiers;
			var keyCode = (key & System.Windows.Forms.Keys.KeyCode);

			if(curSettings.LettersEditTicker && !observer.IsTickerInputFocused)
			{
				// Ctrl or Alt combinations fall through, so they don't redirect letters to the
				// ticker.
				if(modifiers == System.Windows.Forms.Keys.None ||
				   modifiers == System.Windows.Forms.Keys.Shift)
				{
					if(keyCode >= System.Windows.Forms.Keys.A && keyCode <= System.Windows.Forms.Keys.Z)
					{
						// Keys.C gives 'a' + 2 = 'c', and with Shift that becomes 'C'.
						char @char = (char)('a' + (keyCode - System.Windows.Forms.Keys.A));

						if(modifiers == System.Windows.Forms.Keys.Shift)
							@char = (char)((@char - 'a') + 'A');

						observer.FocusTickerInput(@char);
						e.Handled = true;
						return;
					}
				}
			}

			if(curSettings.IsNumpadEditsQty && !observer.IsQtyFocused)
			{
				if(modifiers == System.Windows.Forms.Keys.None &&
				   (keyCode >= System.Windows.Forms.Keys.NumPad0 && keyCode <= System.Windows.Forms.Keys.NumPad9))
				{
					// NumPad7 minus NumPad0 gives a quantity of 7.
					int qty = keyCode - System.Windows.Forms.Keys.NumPad0;
					
					observer.SetQty(qty, curSettings.SizeUnits, true, false);
					e.Handled = true;
				}
			}
		}

		private void Level2ControlLoaded(object sender, RoutedEventArgs e)
		{
			// The sender is the Level2 control that just loaded, which is passed on to the
			// observer.
			observer.NewLevel2ControlReady(sender);
		}

		#endregion

		#endregion

		#region Implementation of IWindowOperations

		void Jalvivex.ClientTerminal.Framework.Manager.Views.IWindowOperations.Close()
		{
			Close();
		}

		event System.EventHandler Jalvivex.ClientTerminal.Framework.Manager.Views.IWindowOperations.Activated
		{
			add { Activated += value; }
			remove { Activated -= value; }
		}

		#endregion
	}
}
