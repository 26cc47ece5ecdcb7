/*
 * Serves the user list form as a view model that holds grid settings and splits its surface into a
 * UI-facing and a background-facing interface. The constructor registers the instance for context
 * resolution with the two context checkers and the UI dispatcher, and keeps the returned handle;
 * Dispose releases that handle. Because the class is abstract, instances come from Create, which
 * asks the context-checking proxy creator for a concrete proxy.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Castle.Core;
using System;

namespace Jalvivex.ClientTerminal.Part.UserListForm
{
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public abstract class UserListFormViewModel : AutoNotifyBaseClass, IUSerListFormModelBackground, IUSerListFormModelUI
	{
		private readonly IUSerListFormModelUI uiResolver;
		private readonly IUSerListFormModelBackground backgroundResolver;
		private readonly IDisposable contextResolverHandle;

		protected UserListFormViewModel(
			IContextCheckingInterceptor uiContextChecker,
			IContextCheckingInterceptor backgroundContextChecker,
			IDispatcherProvider uiDispatcher)
		{
			contextResolverHandle = ContextResolutionUtil.SetupContextResolution<UserListFormViewModel, IUSerListFormModelUI, IUSerListFormModelBackground>(
				uiDispatcher,
				this,
				uiContextChecker,
				backgroundContextChecker,
				out uiResolver,
				out backgroundResolver);
		}

		public virtual Jalvivex.ClientTerminal.CustomControl.Grid.IDataGridSettingsFrontend GridSettings { get; set; }

		public void ApplySettings(UserListFormSettings settings)
		{
			// Both settings and its DisplaySettings are dereferenced here, so neither may be null.
			GridSettings = settings.DisplaySettings.GridSettings;
		}

		public static UserListFormViewModel Create(IDispatcherProvider uiDispatcher)
		{
			return ContextCheckingProxyCreator.Instance.Create<UserListFormViewModel, IUSerListFormModelUI, IUSerListFormModelBackground>(uiDispatcher);
		}

		public void Dispose()
		{
			contextResolverHandle.Dispose();
		}
	}
}
