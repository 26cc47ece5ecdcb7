using System.Windows.Threading;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;

namespace Jalvivex.ClientTerminal.Framework.BindingHelpers {
	/// <summary>
	/// AsyncBindingListProxy over a settings list, which is both the item list and the binding source.
	/// </summary>
	public class AsyncSettingsBindingListProxy<T> : AsyncBindingListProxy<T> where T : class, ISettingsBindingListMember {
		public AsyncSettingsBindingListProxy(Dispatcher uiThreadDispatcher, ISettingsBindingList<T> bindingSource)
			: base(uiThreadDispatcher, bindingSource, bindingSource) {
		}
	}
}
