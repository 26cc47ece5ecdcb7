/*
 * Shows positions in a data grid, turns the grid's selection into a list of position keys held in
 * a dependency property, and passes the first selected position's ticker and segment to an
 * observer given through Attach. The view model is created on this control's dispatcher before
 * InitializeComponent runs, and Dispose detaches the observer before disposing the view model and
 * the grid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf.Controls;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;

namespace Jalvivex.ClientTerminal.Part.PositionsControl
{
    /// <summary>
    /// Interaction logic for PositionsControlWpfView.xaml
    /// </summary>
    public partial class PositionsControlWpfView : DisposingUserControl, IPositionsControlView
    {
        private IPositionsControlObserver observer;
        public PositionsControlWpfViewModel ViewModel { get; private set; }

        /// <summary>
        /// Registered with a null default, so SelectedTickers reads null until the first selection
        /// change.
        /// </summary>
        public static readonly
            DependencyProperty SelectedTickersProperty = DependencyProperty.Register(
                "SelectedTickers", typeof(IList<PositionKey>), typeof(PositionsControlWpfView), new PropertyMetadata(null));

        public PositionsControlWpfView()
        {
            ViewModel = PositionsControlWpfViewModel.Create(new WpfDispatcherProvider(Dispatcher));
            InitializeComponent();
        }

        public IList<PositionKey> SelectedTickers
        {
            get => (IList<PositionKey>) GetValue(SelectedTickersProperty);
            set => SetValue(SelectedTickersProperty, value);
        }

        public void Attach(IPositionsControlObserver positionsControlObserver)
        {
            observer = positionsControlObserver;
        }

        public override void Dispose()
        {
            // Cleared first so that any later selection change is no longer forwarded.
            observer = null;
            ViewModel.Dispose();
            PositionsDataGrid.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Rebuilds the list on every selection change and skips items that are not PositionRow.
        /// With two rows selected the list holds two keys, but only the first in SelectedItems
        /// order reaches the observer.
        /// </summary>
        private void OnPositionsDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedTickers = PositionsDataGrid.SelectedItems
                .OfType<PositionRow>()
                .Select(row => new PositionKey(row.Account, row.SegmentId, row.Ticker))
                .ToList();
            // An emptied selection still sets an empty list but notifies no one.
            if (SelectedTickers.Count == 0)
                return;
            // Before Attach or after Dispose, only the property is updated.
            if (observer == null)
                return;
            observer.HandleSelectedPositionChanged(SelectedTickers[0].Ticker, SelectedTickers[0].SegmentId);
        }
    }
}
