/*
 * Minimal item block that just exposes one observable collection, created once per instance and
 * never replaced.
 */
using System.Collections.ObjectModel;

namespace Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting
{
	public class SimpleItemBlock<TItem> : IItemBlock<TItem>
	{
		private readonly ObservableCollection<TItem> itemCollection = new ObservableCollection<TItem>();

		public ObservableCollection<TItem> ItemCollection => itemCollection;
	}
}
