/*
 * Holds one watch list ticker as a settings list member; setting Ticker stores the value and
 * raises a change notification for Ticker.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Collection;

namespace Jalvivex.ClientTerminal.Part.WatchListControl
{
	public class WatchListItem : SettingsBindingListMemberBase, IWatchListItem
	{
		protected string ticker;

		public virtual string Ticker
		{
			get { return ticker; }
			set
			{
				ticker = value;
				NotifyPropertyChanged(() => Ticker);
			}
		}
	}
}
