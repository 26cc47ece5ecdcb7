/*
 * A ComboBox-based ticker input that combines an editable text box, the standard drop-down list
 * and a separate auto-complete popup whose list is filtered from the typed text. Typed text goes
 * through OnTextBoxTextChanged into UpdateFilter, which asks the view model to filter and opens or
 * closes the auto-complete popup, and then into UpdateSuggestion, which picks a matching item and
 * stores the untyped remainder of its text on the view model. Picking an item in either list,
 * pressing Enter or a focus change resolves the ticker through GetCurrentTicker and reports it to
 * the observer given to Init. Two reentrancy flags, set by the IgnoreTextChange and
 * IgnoreSelectionChange scopes, stop the handlers from reacting while the code changes text or
 * selection itself. OnApplyTemplate must find the template parts before OnLoaded wires the
 * bindings and handlers that use them.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf.Controls;

namespace Jalvivex.ClientTerminal.Part.TickerPanel
{
    [TemplatePart(Name = "PART_EditableTextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_DropDownPopup", Type = typeof(Popup))]
    [TemplatePart(Name = "PART_AutoCompletePopup", Type = typeof(Popup))]
    public partial class TickerPanelWpfView : ComboBox, ITickerPanelView, IDisposable, ICollapsableControl
    {
        public static readonly DependencyProperty IsCollapsedProperty =
            DependencyProperty.Register("IsCollapsed", typeof (Boolean), typeof (TickerPanelWpfView),
                new PropertyMetadata(false, IsCollapsedPropertyChanged));

        /// <summary>
        /// Collapsing stores the current Width in savedWidth and shrinks to CollapsedWidth, and
        /// expanding restores it. For example, with Width 200 and CollapsedWidth 40, collapsing
        /// gives Width 40 and savedWidth 200, and expanding gives 200 again.
        /// </summary>
        private static void IsCollapsedPropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            var tickerPanelView = dependencyObject as TickerPanelWpfView;
            if (tickerPanelView == null) return;
            if ((Boolean) e.NewValue)
            {
                tickerPanelView.savedWidth = tickerPanelView.Width;
                tickerPanelView.Width = tickerPanelView.CollapsedWidth;
            }
            else
            {
                tickerPanelView.Width = tickerPanelView.savedWidth;
            }
        }

        public Boolean IsCollapsed
        {
            get { return (Boolean) GetValue(IsCollapsedProperty); }
            set { SetValue(IsCollapsedProperty, value); }
        }

        public static readonly DependencyProperty CollapsedWidthProperty =
            DependencyProperty.Register("CollapsedWidth", typeof (Double), typeof (TickerPanelWpfView),
                new PropertyMetadata(0.0));

        public Double CollapsedWidth
        {
            get { return (Double) GetValue(CollapsedWidthProperty); }
            set { SetValue(CollapsedWidthProperty, value); }
        }

        /// <summary>
        /// Gives the expanded width even while collapsed, so in the example above it stays 200 in
        /// both states.
        /// </summary>
        public Double FullWidth
        {
            get { return IsCollapsed ? savedWidth : Width; }
        }

        /// <summary>
        /// Width from before the last collapse, read when expanding and by FullWidth.
        /// </summary>
        private Double savedWidth;
        public TickerPanelWpfViewModel ViewModel { get { return viewModel; } }

        private readonly TickerPanelWpfViewModel viewModel;
        private ITickerPanelObserver observer;

        private TextBox textBox;
        private Popup dropDownPopup;
        private Popup autoCompletePopup;
        private ListBox autoCompleteListBox;
        private TextBlock autoCompleteResultsNotification;


        /// <summary>
        /// Set only inside an IgnoreTextChange scope while code changes the text or selection. It
        /// makes text changes update only the suggestion and lets UpdateTickerFromItem set the
        /// ticker without notifying the observer.
        /// </summary>
        private Boolean ignoreTextChange;
        /// <summary>
        /// Set by an arrow or page key while the drop-down is open, so that the text change caused
        /// by the base ComboBox moving its selection skips filtering and does not commit. The next
        /// text change that gets past the early return clears it.
        /// </summary>
        private Boolean ignoreTextChangeOnce;
        /// <summary>
        /// While set, UpdateTickerFromItem does nothing, so selections made by the code never
        /// commit a ticker.
        /// </summary>
        private Boolean ignoreSelectionChange;

        /// <summary>
        /// The view model gets the popup's IsOpen value through the OneWayToSource binding made in
        /// OnLoaded.
        /// </summary>
        private Boolean IsAutoCompleteOpen { get {return viewModel.IsAutoCompleteOpen;} }


        public TickerPanelWpfView()
        {
            // The view model is created before InitializeComponent and uses this control's
            // Dispatcher for its threading.
            viewModel = TickerPanelWpfViewModel.Create(new WpfDispatcherProvider(Dispatcher));

            InitializeComponent();

            // Bindings and handlers are wired on Loaded because they use the parts that
            // OnApplyTemplate resolves.
            Loaded += OnLoaded;

            PreviewMouseRightButtonDown += TickerPanelWpfView_PreviewMouseRightButtonDown;
            PreviewMouseRightButtonUp += TickerPanelWpfView_PreviewMouseRightButtonUp;
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element until it reaches a ComboBoxItem or the
        /// root, and returns null when the click was not inside an item.
        /// </summary>
        private ComboBoxItem FindPopupItem(DependencyObject source)
        {
            while (source != null && !(source is ComboBoxItem))
            {
                source = VisualTreeHelper.GetParent(source);
            }
            return source as ComboBoxItem;
        }

        /// <summary>
        /// A right press on a drop-down item is handled here and acts like picking the item. The
        /// drop-down closes only when the item's content is a TickerItemViewModel.
        /// </summary>
        private void TickerPanelWpfView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // convert right button click to left
            var cbi = FindPopupItem(e.OriginalSource as DependencyObject);
            if (cbi != null)
            {
                e.Handled = true;
                if (OnPopupItemMouseDown(cbi))
                    IsDropDownOpen = false;
            }
        }

        private void TickerPanelWpfView_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // block right button up
            if (FindPopupItem(e.OriginalSource as DependencyObject) != null)
                e.Handled = true;
        }

        /// <summary>
        /// Resolves the three named parts, then the first ListBox and the first TextBlock inside
        /// the auto-complete popup. It throws if any of them is missing, so the later handlers use
        /// these fields without null checks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            textBox = Template.FindName("PART_EditableTextBox", this) as TextBox;
            dropDownPopup = Template.FindName("PART_DropDownPopup", this) as Popup;
            autoCompletePopup = Template.FindName("PART_AutoCompletePopup", this) as Popup;

            if (textBox == null || dropDownPopup == null || autoCompletePopup == null)
                throw new InvalidOperationException("Can't find some required template's part");

            autoCompleteListBox = autoCompletePopup.FindLogicalDescendant<ListBox>();

            if (autoCompleteListBox == null)
                throw new InvalidOperationException("Autocomplete Popup should contain ListBox");

            autoCompleteResultsNotification = autoCompletePopup.FindLogicalDescendant<TextBlock>();

            if (autoCompleteResultsNotification == null)
                throw new InvalidOperationException("Autocomplete Popup should contain TextBlock");
        }

        private void OnLoaded(Object sender, RoutedEventArgs routedEventArgs)
        {
            // Unsubscribes so the bindings and handlers are attached once even if the control is
            // loaded again.
            Loaded -= OnLoaded;
            // Padding is captured before the binding below replaces it with the view model's
            // EditPadding.
            viewModel.BasePadding = Padding;
            SetBinding(PaddingProperty, new Binding("EditPadding") { Source = viewModel });
            // OneWayToSource: the control pushes its open state to the view model, and the view
            // model never drives it.
            SetBinding(IsDropDownOpenProperty, new Binding("IsDropDownOpen") { Source = viewModel, Mode = BindingMode.OneWayToSource });
            autoCompletePopup.SetBinding(Popup.IsOpenProperty, new Binding("IsAutoCompleteOpen") { Source = viewModel, Mode = BindingMode.OneWayToSource });

            // The view model's property changes keep the two popups from being open at the same
            // time.
            viewModel.PropertyChanged += OnViewModelPropertyChanged;

            textBox.TextChanged += OnTextBoxTextChanged;

            autoCompleteListBox.SelectionChanged += OnAutoCompleteListBoxSelectionChanged;
            autoCompleteListBox.PreviewMouseDown += OnAutoCompleteListBoxPreviewMouseDown;
            autoCompleteListBox.PreviewMouseUp += OnAutoCompleteListBoxPreviewMouseUp;

            autoCompleteResultsNotification.PreviewMouseDown += OnAutoCompleteResultsNotificationPreviewMouseDown;
            autoCompleteResultsNotification.PreviewMouseUp += OnAutoCompleteResultsNotificationPreviewMouseUp;



            // Both lists group their items by Market, which needs the collection views the XAML is
            // expected to create.
            if (Items.GroupDescriptions == null)
                throw new InvalidOperationException("Items view wasn't created by xaml, although it was supposed to.");
            if (autoCompleteListBox.Items.GroupDescriptions == null)
                throw new InvalidOperationException("Items view wasn't created by xaml, although it was supposed to.");
            Items.GroupDescriptions.Add(new PropertyGroupDescription("Market"));
            autoCompleteListBox.Items.GroupDescriptions.Add(new PropertyGroupDescription("Market"));
        }

        /// <summary>
        /// Returns true only when the item holds a TickerItemViewModel, after applying that item
        /// through UpdateTickerFromItem.
        /// </summary>
        private Boolean OnPopupItemMouseDown(ContentControl popupItem)
        {
            var selectedItem = popupItem.Content as TickerItemViewModel;
            if (selectedItem != null)
            {
                UpdateTickerFromItem(selectedItem);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Double clicks are swallowed. A click on the already selected item applies it here,
        /// because no SelectionChanged follows in that case. A click outside any ListBoxItem is
        /// marked handled.
        /// </summary>
        private void OnAutoCompleteListBoxPreviewMouseDown(Object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount != 1)
            {
                e.Handled = true;
                return;
            }
            var clickedItem = ItemsControl.ContainerFromElement(autoCompleteListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (clickedItem != null && clickedItem.IsSelected)
                OnPopupItemMouseDown(clickedItem);

            if (clickedItem == null)
                e.Handled = true;
        }

        /// <summary>
        /// Every button release in the list is marked handled, so nothing further along the route
        /// reacts to it.
        /// </summary>
        private void OnAutoCompleteListBoxPreviewMouseUp(Object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Presses and releases on the notification text are marked handled, so nothing further
        /// along the route reacts to them.
        /// </summary>
        private void OnAutoCompleteResultsNotificationPreviewMouseDown(Object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void OnAutoCompleteResultsNotificationPreviewMouseUp(Object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Opening the drop-down closes the auto-complete popup, and opening the auto-complete
        /// popup closes the drop-down.
        /// </summary>
        private void OnViewModelPropertyChanged(Object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                case "IsDropDownOpen":
                    if (IsDropDownOpen)
                        CloseAutoComplete();
                    break;

                case "IsAutoCompleteOpen":
                    if (IsAutoCompleteOpen)
                        IsDropDownOpen = false;
                    break;
            }
        }

        /// <summary>
        /// When the selection reaches the end of the text, it is treated as an inline completion
        /// and left out. For example, Text "abcd" with SelectionStart 2 and SelectionLength 2 gives
        /// "ab". If the selection stops before the end, the whole text is used.
        /// </summary>
        private String GetFilterString()
        {
            var result = textBox.Text;
            if (textBox.SelectionStart + textBox.SelectionLength == textBox.Text.Length)
                result = textBox.Text.Substring(0, textBox.SelectionStart);
            return result;
        }

        /// <summary>
        /// When the view model's ApplyFilter returns false, the suggestion is cleared and the popup
        /// is closed. Otherwise the popup is opened and the selected item, if any, is scrolled into
        /// view.
        /// </summary>
        private void ApplyFilterString(String filterString)
        {
            filterString = filterString.Trim().ToLower();
            if (!viewModel.ApplyFilter(filterString))
            {
                ResetSuggestion();

                if (IsAutoCompleteOpen)
                    CloseAutoComplete();

                return;
            }

            if (!IsAutoCompleteOpen)
                OpenAutoComplete();

            if (autoCompleteListBox.SelectedItem != null)
                autoCompleteListBox.ScrollIntoView(autoCompleteListBox.SelectedItem);
        }

        private void UpdateFilter()
        {
            ApplyFilterString(GetFilterString());
        }

        private void ResetSuggestion()
        {
            viewModel.SuggestedText = null;
            viewModel.SuggestedTicker = null;
        }

        /// <summary>
        /// Leaves no suggestion when neither the popup is open nor a single filtered item exists,
        /// or when the text is blank. An exact match in the popup wins over a prefix match, and the
        /// suggested text is what remains of the item's text after the typed part.
        /// </summary>
        private void UpdateSuggestion()
        {
            if (!IsAutoCompleteOpen && viewModel.SingleFilteredItem == null)
            {
                ResetSuggestion();
                return;
            }

            var userText = textBox.Text.TrimStart().ToLower();

            if (String.IsNullOrWhiteSpace(userText))
            {
                ResetSuggestion();
                return;
            }

            ITickerItemViewModel suggestedItem = null;
            if (IsAutoCompleteOpen)
            {
                ITickerItemViewModel partialSuggestionItem = null;
                ITickerItemViewModel exactSuggestionItem = null;
                Boolean selectedItemMatch = false;
                var selectedItem = autoCompleteListBox.SelectedItem as TickerItemViewModel;
                // The selected item is tested first, so a prefix suggestion stays on it rather
                // than jumping to the first matching item.
                if ((selectedItem != null) && (selectedItem.Text.TrimStart().ToLower().StartsWith(userText)))
                {
                    partialSuggestionItem = selectedItem;
                    selectedItemMatch = true;
                }

                // The loop stops at the first exact match. If the selected item did not match, the
                // partial suggestion is the first prefix match in list order.
                foreach (var item in autoCompleteListBox.Items.OfType<TickerItemViewModel>())
                {
                    var itemText = item.Text.TrimStart().ToLower();
                    if (itemText == userText)
                    {
                        exactSuggestionItem = item;
                        break;
                    }

                    if (partialSuggestionItem == null && itemText.StartsWith(userText))
                        partialSuggestionItem = item;
                }

                if (exactSuggestionItem != null)
                {
                    suggestedItem = exactSuggestionItem;
                    // The exact match is selected inside both scopes, so UpdateTickerFromItem
                    // returns at once and no ticker is committed by the suggestion itself.
                    using (new IgnoreSelectionChange(this))
                    {
                        using (new IgnoreTextChange(this))
                            autoCompleteListBox.SelectedItem = exactSuggestionItem;

                        autoCompleteListBox.ScrollIntoView(exactSuggestionItem);
                    }
                }
                else if (partialSuggestionItem != null)
                {
                    suggestedItem = partialSuggestionItem;
                    if (selectedItemMatch)
                        autoCompleteListBox.ScrollIntoView(partialSuggestionItem);
                    else
                        //this line is for selection to be changed, not related to suggestion, do not use suggestion below it - it will be invalid
                        autoCompleteListBox.ScrollIntoView(autoCompleteListBox.Items[0]);
                }
            }
            else if (viewModel.SingleFilteredItem != null &&
                     viewModel.SingleFilteredItem.Text.TrimStart().ToLower().StartsWith(userText))
                suggestedItem = viewModel.SingleFilteredItem;

            if (suggestedItem == null)
            {
                ResetSuggestion();
                return;
            }

            viewModel.SuggestedTicker = suggestedItem;
            // Both texts are left-trimmed and the item's text starts with userText ignoring case,
            // so cutting userText.Length characters leaves the untyped part. For example, typing
            // "aa" with the item "AAPL" gives "PL".
            viewModel.SuggestedText = suggestedItem.Text.TrimStart().Substring(userText.Length);
        }

        /// <summary>
        /// Clears the selection before opening, inside IgnoreSelectionChange, so the popup starts
        /// with nothing selected and opening it commits nothing.
        /// </summary>
        private void OpenAutoComplete()
        {
            if (IsAutoCompleteOpen)
                return;

            using (new IgnoreSelectionChange(this))
            {
                autoCompleteListBox.SelectedIndex = -1;
                autoCompletePopup.IsOpen = true;
            }
        }

        private void CloseAutoComplete()
        {
            autoCompletePopup.IsOpen = false;
        }


        /// <summary>
        /// The wheel is swallowed over the auto-complete list. When neither popup is open, the
        /// wheel opens the drop-down instead of changing the selection. Otherwise the base ComboBox
        /// handles it.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            if (autoCompleteListBox.IsMouseOver)
            {
                e.Handled = true;
                return;
            }

            if (!IsAutoCompleteOpen && !IsDropDownOpen)
            {
                IsDropDownOpen = true;
                e.Handled = true;
                return;
            }

            base.OnPreviewMouseWheel(e);
        }

        /// <summary>
        /// Text equal to the view model's EditText or to the selected ticker's text is taken as set
        /// by the code and not filtered again. Everything else runs in IgnoreSelectionChange, so
        /// selection changes caused by filtering commit nothing.
        /// </summary>
        private void OnTextBoxTextChanged(Object sender, TextChangedEventArgs e)
        {
            if (textBox.Text == viewModel.EditText || (viewModel.SelectedTicker != null && textBox.Text == viewModel.SelectedTicker.Text))
                return;

            using (new IgnoreSelectionChange(this))
            {
                // When a flag is set, only the suggestion is recomputed and the one-shot flag is
                // used up.
                if (ignoreTextChange ||
                    ignoreTextChangeOnce)
                {
                    ignoreTextChangeOnce = false;
                    UpdateSuggestion();
                    return;
                }

                UpdateFilter();
                UpdateSuggestion();
            }
        }

        /// <summary>
        ///     Method to set Ticker programmatically (set default Ticker etc.)
        /// </summary>
        private void SetTicker(ITickerItemViewModel tickerItem)
        {
            // Both scopes stop the EditText and SelectedItem changes from filtering again or
            // committing through the selection handlers.
            using (new IgnoreTextChange(this))
            using (new IgnoreSelectionChange(this))
            {
                viewModel.EditText = tickerItem.Text;
                SelectedItem = tickerItem;
            }

            // The text now holds the whole item text, so any pending suggestion is dropped.
            ResetSuggestion();
            //set cursor to end of string 
            textBox.SelectionStart = Text.Length;
        }

        /// <summary>
        ///     Determine current ticker. This method is invoked when when Ticker (changed): via tickerTextBox Text (manually),
        /// when user sweep Selection up and down with keyboard arrows, when user release right mouse button,
        /// when user press "Enter" or IsKeyboardFocusWithinChanged on this control
        /// </summary>
        private String GetCurrentTicker()
        {
            // Text is compared trimmed and lowercase, so " AAPL " and "aapl" match. Checks run in
            // this order: the combo box selection, the auto-complete selection, a pending
            // suggestion (which is applied), then the first enabled ticker whose text or ticker
            // matches. If none of these matches, the raw Text is returned.
            var currentTicker = !String.IsNullOrWhiteSpace(Text) ? Text.Trim().ToLower() : "";

            var selectedComboBoxItem = SelectedItem as ITickerItemViewModel;
            if (selectedComboBoxItem != null)
            {
                if (selectedComboBoxItem.Text.Trim().ToLower() == currentTicker)
                    return selectedComboBoxItem.Ticker;
            }

            var selectedAutoCompleteItem = autoCompleteListBox.SelectedItem as ITickerItemViewModel;
            if (selectedAutoCompleteItem != null)
            {
                if (selectedAutoCompleteItem.Text.Trim().ToLower() == currentTicker)
                    return selectedAutoCompleteItem.Ticker;
            }

            if (viewModel.SuggestedTicker != null && !String.IsNullOrEmpty(viewModel.SuggestedText))
            {
                var suggestedTicker = viewModel.SuggestedTicker;
                SetTicker(suggestedTicker);
                return suggestedTicker.Ticker;
            }

            for (var i = 0; i < viewModel.Tickers.Count; i++)
            {
                var item = viewModel.Tickers[i];
                if ((item.IsEnabled) && (item.Text.Trim().ToLower() == currentTicker ||
                    item.Ticker.Trim().ToLower() == currentTicker))
                {
                    SetTicker(item);
                    return item.Ticker;
                }
            }

            return Text;
        }

        /// <summary>
        /// Does nothing, not even closing or focusing, until Init has set an observer. After
        /// notifying, it closes the auto-complete popup and selects all the text, so the next
        /// typing replaces it.
        /// </summary>
        private void SignalCurrentTicker(Boolean isEnterPressed = false)
        {
            if (observer == null) return;

            if (isEnterPressed)
                observer.HandleTickerChangedOnEnter(GetCurrentTicker());
            else
            {
                observer.HandleTickerChanged(GetCurrentTicker());
            }

            if (IsAutoCompleteOpen)
                CloseAutoComplete();

            textBox.Focus();
            textBox.SelectAll();
        }

        /// <summary>
        ///     Handle PageUp/PageDown and ESC keys,
        /// call when textBox has focus/any control in Template
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Return closes both popups and reports the ticker through the plain change call. With
            // auto-complete closed, a first navigation key opens the drop-down, and later ones set
            // ignoreTextChangeOnce before the base ComboBox moves its selection. With
            // auto-complete open, Escape closes it and navigation keys move through its list.
            var isEscapePressed = e.Key == Key.Escape;
            var isNavigationPressed =
                e.Key == Key.Down || e.Key == Key.Up ||
                e.Key == Key.PageUp || e.Key == Key.PageDown;

            if (e.Key == Key.Return)
            {
                if (IsAutoCompleteOpen) CloseAutoComplete();
                if (IsDropDownOpen) IsDropDownOpen = false;
                SignalCurrentTicker();
                e.Handled = true;
            }
            else if (!IsAutoCompleteOpen)
            {
                if (isNavigationPressed)
                {
                    if (!IsDropDownOpen)
                    {
                        IsDropDownOpen = true;
                        e.Handled = true;
                        return;
                    }
                    ignoreTextChangeOnce = true;
                }
                base.OnPreviewKeyDown(e);
            }
            else if (isEscapePressed)
            {
                CloseAutoComplete();
                e.Handled = true;
            }
            else if (isNavigationPressed)
            {
                // Only Down moves forward; Up, PageUp and PageDown each move back by one.
                var increment = e.Key == Key.Down ? 1 : -1;

                // With no valid selection, the start is -1 for Down and Tickers.Count for the
                // other keys. For example, with no selection, Up, Tickers.Count 10 and 5 listed
                // items, the start is 10, the next index is 9, which is out of range, so it wraps
                // to 4.
                var startIndex = autoCompleteListBox.SelectedIndex >= 0 && autoCompleteListBox.SelectedIndex < viewModel.Tickers.Count ? autoCompleteListBox.SelectedIndex : increment == 1 ? -1 : viewModel.Tickers.Count;
                ITickerItemViewModel item = null;

                var index = startIndex + increment;

                if (index < 0 || index >= autoCompleteListBox.Items.Count)
                    index = increment < 0 ? autoCompleteListBox.Items.Count - 1 : 0;
                // Items that are not TickerItemViewModel are skipped, wrapping at both ends, until
                // a ticker item is found or the index comes back to the start.
                while (index != startIndex && index >= 0 && index < autoCompleteListBox.Items.Count)
                {
                    var appropriateItem = autoCompleteListBox.Items[index] as TickerItemViewModel;
                    if (appropriateItem != null)
                    {
                        item = appropriateItem;
                        break;
                    }

                    index += increment;

                    if (index < 0 || index >= autoCompleteListBox.Items.Count)
                        index = increment < 0 ? autoCompleteListBox.Items.Count - 1 : 0;
                }

                if (item != null)
                {
                    // The index is set under IgnoreTextChange, so the selection handler puts the
                    // item's text in the box but does not notify the observer while the user
                    // browses.
                    using (new IgnoreTextChange(this))
                        autoCompleteListBox.SelectedIndex = index;

                    autoCompleteListBox.ScrollIntoView(autoCompleteListBox.SelectedItem);
                }
                e.Handled = true;
            }
            else
                base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Used through a using block. It restores the earlier flag value rather than false, so
        /// nested scopes leave the outer scope's flag in place.
        /// </summary>
        private class IgnoreTextChange : IDisposable
        {
            private readonly TickerPanelWpfView view;
            private readonly Boolean previousValue;

            public IgnoreTextChange(TickerPanelWpfView view)
            {
                this.view = view;
                previousValue = view.ignoreTextChange;
                view.ignoreTextChange = true;
            }

            public void Dispose()
            {
                view.ignoreTextChange = previousValue;
            }
        }

        private class IgnoreSelectionChange : IDisposable
        {
            private readonly TickerPanelWpfView view;
            private readonly Boolean previousValue;

            public IgnoreSelectionChange(TickerPanelWpfView view)
            {
                this.view = view;
                previousValue = view.ignoreSelectionChange;
                view.ignoreSelectionChange = true;
            }

            public void Dispose()
            {
                view.ignoreSelectionChange = previousValue;
            }
        }

        #region INTERFACE METHODS

        /// <summary>
        /// Until this is called, SignalCurrentTicker does nothing.
        /// </summary>
        public void Init(ITickerPanelObserver observer)
        {
            this.observer = observer;
        }

        /// <summary>
        /// Drops the observer and disposes the view model.
        /// </summary>
        public void Dispose()
        {
            observer = null;
            viewModel.Dispose();
        }

        public static readonly DependencyProperty NotifyOnFocusChangeProperty =
            DependencyProperty.Register("NotifyOnFocusChange", typeof (Boolean), typeof (TickerPanelWpfView),
                new PropertyMetadata(false));

        public Boolean NotifyOnFocusChange // set true from derived class if signal is needed on TickerPanel Focus change
        {
            get { return (Boolean) GetValue(NotifyOnFocusChangeProperty); }
            set { SetValue(NotifyOnFocusChangeProperty, value); }
        }

        /// <summary>
        /// Runs on both gaining and losing focus. It reports the ticker only when
        /// NotifyOnFocusChange is set, and closes the auto-complete popup either way.
        /// </summary>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);

            if (NotifyOnFocusChange)
            {
                SignalCurrentTicker();
            }
            if (IsAutoCompleteOpen)
                CloseAutoComplete();
        }

        public Boolean InputFocused
        {
            get { return IsKeyboardFocusWithin; }
        }

        /// <summary>
        /// With clear, the character replaces EditText. Without clear, it is appended, so "AA" plus
        /// 'P' gives "AAP". The caret then moves to the end, if the template has been applied.
        /// </summary>
        public void FocusTickerInput(Char? appendChar = null, Boolean clear = true)
        {
            Focus();
            if (appendChar != null)
                if (clear)
                    viewModel.EditText = appendChar.Value.ToString();
                else if (viewModel.EditText != null)
                    viewModel.EditText = viewModel.EditText + appendChar.Value;
                else viewModel.EditText = appendChar.ToString();
            if (textBox != null)
                textBox.SelectionStart = textBox.Text.Length;
        }

        #endregion

        #region EVENT HANDLERS

        /// <summary>
        /// Ignores changes while the popup is closed and the cleared selection (-1) that
        /// OpenAutoComplete sets.
        /// </summary>
        private void OnAutoCompleteListBoxSelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            if (!IsAutoCompleteOpen)
                return;
            if (autoCompleteListBox.SelectedIndex == -1)
                return;

            UpdateTickerFromItem(autoCompleteListBox.SelectedItem as ITickerItemViewModel);
        }

        /// <summary>
        /// ignoreSelectionChange skips everything, while ignoreTextChange still updates the text
        /// but does not notify the observer.
        /// </summary>
        private void UpdateTickerFromItem(ITickerItemViewModel item)
        {
            if (ignoreSelectionChange)
                return;

            SetTicker(item);
            if (!ignoreTextChange)
                SignalCurrentTicker();
        }

        /// <summary>
        /// On key release, Enter is reported through the Enter-specific observer call, after
        /// key-down has already sent the plain change.
        /// </summary>
        private void OnTickerPanelWpfViewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                SignalCurrentTicker(true);
        }

        /// <summary>
        /// Reacts only while the drop-down is open and selection changes are not suppressed.
        /// </summary>
        private void OnTickerPanelSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsDropDownOpen)
                return;

            if (ignoreSelectionChange)
                return;

            PushSelectedTicker();
        }

        /// <summary>
        /// A mouse release over the drop-down commits the selected item, and the base handling
        /// still runs afterwards.
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            if (dropDownPopup.IsMouseOver)
                PushSelectedTicker();

            base.OnPreviewMouseUp(e);
        }

        /// <summary>
        /// Skipped while either text flag is set, so selection changes from keyboard browsing in
        /// the drop-down do not commit a ticker.
        /// </summary>
        private void PushSelectedTicker()
        {
            if (ignoreTextChange || ignoreTextChangeOnce)
                return;

            var selectedItem = SelectedItem as ITickerItemViewModel;

            if (selectedItem != null)
            {
                SetTicker(selectedItem);
                SignalCurrentTicker();
            }
        }

        #endregion
    }
}
