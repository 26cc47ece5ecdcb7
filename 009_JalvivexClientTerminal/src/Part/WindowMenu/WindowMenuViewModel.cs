/*
 * A base view model exposes the menu collection of whichever WindowMenuModel was last attached.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.WindowMenu {
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public abstract class WindowMenuViewModel : AutoNotifyBaseClass {
		WindowMenuModel model;

		/// <summary>
		/// Null until Attach is called, or when the attached model is null.
		/// </summary>
		public ObservableCollection<MenuItemModel> Menu =>
			model?.Menus;

		public void Attach(WindowMenuModel model) {
			this.model = model;
			// Raised by hand because replacing the model changes Menu without assigning it.
			RaisePropertyChanged( () => Menu );
		}

		protected WindowMenuViewModel() { }
	}
}
