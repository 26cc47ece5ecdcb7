/*
 * Builds a custom header strip for a WPF TabControl. Setting TargetTabControl hands the new value
 * to the view model, which subscribes to SelectionChanged and builds one header view model per
 * TabItem. Each header holds the tab's header text, a command that selects that tab, and a
 * selected flag. When the tab control's selection changes, the headers are re-marked by matching
 * header text. All view models come from the auto-notify proxy creator, which is why their classes
 * are abstract and their properties virtual.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Castle.Core;
using JetBrains.Annotations;
using SciChart.Charting.Common.Helpers;

namespace Jalvivex.ClientTerminal.CustomControl.TabControlHeader
{
    /// <summary>
    /// Interaction logic for TabControlHeader.xaml
    /// </summary>
    public partial class TabControlHeader : System.Windows.Controls.UserControl
    {
        public static readonly DependencyProperty TargetTabControlProperty = DependencyProperty.Register("TargetTabControl",
            typeof(TabControl), typeof(TabControlHeader), new PropertyMetadata(null, OnTargetTabControlChanged));

        public TabControlHeader()
        {
            ViewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<TabControlHeaderViewModel>();
            InitializeComponent();
        }

        public TabControlHeaderViewModel ViewModel { get; private set; }

        public TabControl TargetTabControl
        {
            get { return (TabControl) GetValue(TargetTabControlProperty); }
            set { SetValue(TargetTabControlProperty, value); }
        }

        private static void OnTargetTabControlChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is TabControlHeader tabControlHeader)
                tabControlHeader.AttachControl(e.NewValue);
        }

        private void AttachControl(object controlObject)
        {
            if (!(controlObject is TabControl targetControl))
                throw new InvalidOperationException($"TabControl expected but got {controlObject.GetType()}");

            ViewModel.Attach(targetControl);
        }
    }

    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class TabControlHeaderViewModel : AutoNotifyBaseClass
    {
        private TabControl tabControl;
        private readonly System.Collections.ObjectModel.ObservableCollection<TabItemHeaderViewModel> tabItemHeaders;

        protected TabControlHeaderViewModel()
        {
            tabItemHeaders = new System.Collections.ObjectModel.ObservableCollection<TabItemHeaderViewModel>();
        }

        public virtual System.Collections.ObjectModel.ObservableCollection<TabItemHeaderViewModel> TabItemHeaders
        {
            get { return tabItemHeaders; }
        }

        public void Attach(TabControl control)
        {
            // Unsubscribing from the previous control first means that after retargeting, only the
            // new control's selection changes reach these headers.
            if (tabControl != null)
                tabControl.SelectionChanged -= OnTabControlSelectionChanged;

            tabControl = control;

            tabControl.SelectionChanged += OnTabControlSelectionChanged;

            // Headers are built only here, so tabs added or removed afterwards show up only when
            // Attach runs again.
            ReloadTabs();

            RaisePropertyChanged(() => TabItemHeaders);
        }

        private void ReloadTabs()
        {
            tabItemHeaders.Clear();

            foreach (var varTabItem in tabControl.Items)
            {
                // Items that are not TabItems, such as data objects from ItemsSource, get no
                // header.
                if (varTabItem is TabItem tab)
                {
                    var viewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<TabItemHeaderViewModel>();
                    // The header text also serves as the match key in
                    // OnTabControlSelectionChanged, so tabs with the same text get selected
                    // together.
                    viewModel.Header = tab.Header.ToString();
                    // The lambda captures this tab, so each command selects its own TabItem. The
                    // SelectionChanged that follows then updates IsSelected on every header.
                    viewModel.Command = new ActionCommand(() => ChangeSelectedTab(tab));
                    viewModel.IsSelected = tab.IsSelected;

                    tabItemHeaders.Add(viewModel);
                }
            }
        }

        private void ChangeSelectedTab(TabItem tab)
        {
            tabControl.SelectedItem = tab;
        }

        private void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event, so selection changes in controls inside a tab,
            // such as a ComboBox, also bubble up here. Checking the source skips those events.
            if (e.Source is TabControl)
            {
                // A TabControl left with no selected item, for example after its last tab is
                // removed, leaves no header selected.
                if (!(tabControl.SelectedItem is TabItem item))
                {
                    foreach (var varHeader in tabItemHeaders)
                        varHeader.IsSelected = false;
                    return;
                }

                foreach (var varHeader in tabItemHeaders)
                {
                    // Example: selecting a tab headed "Orders" sets IsSelected to true on headers
                    // with the text "Orders" and false on all the others.
                    varHeader.IsSelected = varHeader.Header == item.Header.ToString();
                }
            }
        }
    }

    /// <summary>
    /// State for one tab header. It is filled once in ReloadTabs, and only IsSelected changes
    /// afterwards.
    /// </summary>
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class TabItemHeaderViewModel : AutoNotifyBaseClass
    {
        [UsedImplicitly]
        public virtual string Header { get; set; }

        [UsedImplicitly]
        public virtual System.Windows.Input.ICommand Command { get; set; }
        
        [UsedImplicitly]
        public virtual bool IsSelected { get; set; }
    }
}
