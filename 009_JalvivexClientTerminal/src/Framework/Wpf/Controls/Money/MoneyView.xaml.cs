/*
 * A WPF control that shows a nullable amount of money along with currency and styling properties.
 * Each instance owns one MoneyViewModel, created when the field is initialised. Only Money has a
 * change callback, and that callback passes every new value to the view model's UpdateMoney. The
 * view model may store the amount rescaled, together with a flag. Currency, CustomCurrency,
 * KnownCurrencyMargin, CurrencyForeground and CurrencyOpacity have no callbacks. Setting them only
 * stores a value on the control, and the view model never hears about it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Controls.Money
{

    /// <summary>
    /// Interaction logic for MoneyView.xaml
    /// </summary>
    public partial class MoneyView : Control
    {
        /// <summary>
        /// Readonly and created by the factory rather than with new. One instance therefore lives
        /// as long as the view and receives every Money change.
        /// </summary>
        private readonly MoneyViewModel viewModel = MoneyViewModel.Create();

        public MoneyView() {
            InitializeComponent();
        }

        /// <summary>
        /// Getter only. Callers always get the same instance that MoneyPropertyChangedCallback
        /// updates, never a copy.
        /// </summary>
        public MoneyViewModel ViewModel {
            get { return viewModel; } 
        }

        #region Money

        /// <summary>  
        /// Identifies the <see cref="Money"/> dependency property.  
        /// </summary>  
        public static readonly DependencyProperty MoneyProperty =
            DependencyProperty.Register(nameof(Money), typeof(double?), typeof(MoneyView),
            new UIPropertyMetadata(null, MoneyPropertyChangedCallback));

        /// <summary>
        /// Defaults to null. WPF calls MoneyPropertyChangedCallback only when the effective value
        /// actually changes, so setting the same amount twice does not call UpdateMoney again.
        /// </summary>
        public double? Money {
            get { return (double?)GetValue(MoneyProperty); }
            set { SetValue(MoneyProperty, value); }
        }

        #endregion

        /// <summary>
        /// The cast is valid because MoneyProperty is registered with MoneyView as its owner. The
        /// boxed double unboxes through "as double?", and null stays null. For example, setting
        /// Money to 0.25 makes the view model hold 25 with IsHundredth true.
        /// </summary>
        private static void MoneyPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var view = (MoneyView)d;

            var money = e.NewValue as double?;
            view.viewModel.UpdateMoney(money);
        }

        #region Currency

        /// <summary>  
        /// Identifies the <see cref="Currency"/> dependency property.  
        /// </summary>  
        public static readonly DependencyProperty CurrencyProperty =
            DependencyProperty.Register(nameof(Currency), typeof(Currencies), typeof(MoneyView),
            new UIPropertyMetadata(Currencies.UNKNOWN));

        /// <summary>
        /// Defaults to UNKNOWN. With no callback, a change here never reaches the view model.
        /// </summary>
        public Currencies Currency {
            get { return (Currencies)GetValue(CurrencyProperty); }
            set { SetValue(CurrencyProperty, value); }
        }

        #endregion

        #region CustomCurrency

        /// <summary>  
        /// Identifies the <see cref="CustomCurrency"/> dependency property.  
        /// </summary>  
        public static readonly DependencyProperty CustomCurrencyProperty =
            DependencyProperty.Register(nameof(CustomCurrency), typeof(string), typeof(MoneyView),
            new UIPropertyMetadata());

        /// <summary>
        /// The empty metadata gives a default of null.
        /// </summary>
        public string CustomCurrency {
            get { return (string)GetValue(CustomCurrencyProperty); }
            set { SetValue(CustomCurrencyProperty, value); }
        }

        #endregion

        #region KnownCurrencyMargin

        /// <summary>  
        /// Identifies the <see cref="KnownCurrencyMargin"/> dependency property.  
        /// </summary>  
        public static readonly DependencyProperty KnownCurrencyMarginProperty =
            DependencyProperty.Register(nameof(KnownCurrencyMargin), typeof(Thickness), typeof(MoneyView),
            new UIPropertyMetadata(default(Thickness)));

        /// <summary>
        /// The default Thickness is zero on all four sides.
        /// </summary>
        public Thickness KnownCurrencyMargin {
            get { return (Thickness)GetValue(KnownCurrencyMarginProperty); }
            set { SetValue(KnownCurrencyMarginProperty, value); }
        }

        #endregion

        #region CurrencyForeground

        /// <summary>  
        /// Identifies the <see cref="CurrencyForeground"/> dependency property.  
        /// </summary>  
        public static readonly DependencyProperty CurrencyForegroundProperty =
            DependencyProperty.Register(nameof(CurrencyForeground), typeof(Brush), typeof(MoneyView),
            new UIPropertyMetadata(SystemColors.ControlBrush));

        /// <summary>
        /// Defaults to the shared system ControlBrush.
        /// </summary>
        public Brush CurrencyForeground {
            get { return (Brush)GetValue(CurrencyForegroundProperty); }
            set { SetValue(CurrencyForegroundProperty, value); }
        }

        #endregion

        #region CurrencyOpacity

        /// <summary>  
        /// Identifies the <see cref="CurrencyOpacity"/> dependency property.  
        /// </summary>  
        public static readonly DependencyProperty CurrencyOpacityProperty =
            DependencyProperty.Register(nameof(CurrencyOpacity), typeof(double), typeof(MoneyView),
            new UIPropertyMetadata(1.0));

        /// <summary>
        /// Defaults to 1.0. There is no coercion or validation, so any double is stored as given.
        /// </summary>
        public double CurrencyOpacity {
            get { return (double)GetValue(CurrencyOpacityProperty); }
            set { SetValue(CurrencyOpacityProperty, value); }
        }

        #endregion
    }
}
