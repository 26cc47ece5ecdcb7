using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.CompositeOrderTableForm;
using Jalvivex.ClientTerminal.Part.Level2Form;
using Jalvivex.ClientTerminal.Part.ManualTradeForm;
using Jalvivex.ClientTerminal.Part.ReplaceOrderForm;
using Jalvivex.ClientTerminal.Part.TimeSalesForm;

namespace Jalvivex.ClientTerminal
{
	public partial class TerminalInstaller
	{
		/// <summary>
		/// Level 2, time and sales and orders and executions windows: presenters are resolved by
		/// their own type (menu, hotkeys, layouts, window manager) with the window parameters, and
		/// pull their view, model and the ClientApi services from the container. Replace order and
		/// manual trade windows are opened through their services.
		/// </summary>
		partial void InstallMarketDataAndOrderEntryWindows(IWindsorContainer container)
		{
			container.Register(
				// the interceptor that the window models' [Interceptor] attributes name
				Component.For<AutoNotifyPropertyChangedInterceptor>().LifestyleTransient(),

				Component.For<Level2FormPresenter>().LifestyleTransient(),
				Component.For<ILevel2FormView>().ImplementedBy<Level2WpfFormView>().LifestyleTransient(),
				Component.For<Level2FormModel>().LifestyleTransient(),
				Component.For<Level2FormSettingsInterfaceInstaller>().LifestyleTransient(),

				Component.For<TimeSalesFormPresenter>().LifestyleTransient(),
				Component.For<ITimesSalesFormView>().ImplementedBy<TimeSalesFormWpfView>().LifestyleTransient(),
				Component.For<TimeSalesFormModel>().LifestyleTransient(),
				Component.For<TimeSalesFormSettingsInterfaceInstaller>().LifestyleTransient(),

				Component.For<CompositeOrderTablesFormPresenter>().LifestyleTransient(),
				Component.For<ICompositeOrderTablesFormView>().ImplementedBy<CompositeOrderTablesFormWpfView>().LifestyleTransient(),

				Component.For<ReplaceOrderFormService>(),
				Component.For<ManualTradeFormService>());
		}
	}
}
