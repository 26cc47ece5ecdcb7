using System;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Part.WindowDispatcher.Control
{
	/// <summary>
	/// Datagrid mit dem SortEvent.
	/// </summary>
	public class SortEventDataGrid : DataGrid
	{
		/// <summary>
		/// Event nach der Sortierung.
		/// </summary>
		public event EventHandler SortFinished;

		/// <summary>
		/// Raised after the base sort has run, so handlers see the grid already re-sorted.
		/// </summary>
		protected virtual void OnSortFinished()
		{
			EventHandler handler = SortFinished;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Sortieren nach der Criteria.
		/// </summary>
		/// <param name="eventArgs">Daten des Sortierereignisses.</param>
		protected override void OnSorting(DataGridSortingEventArgs eventArgs)
		{
			// The base call must come first; swapping the order would raise SortFinished before
			// the new sort is applied.
			base.OnSorting(eventArgs);
			OnSortFinished();
		}
	}
}
