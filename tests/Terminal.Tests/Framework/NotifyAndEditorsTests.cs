using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Castle.DynamicProxy;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using Castle.Windsor.Proxy;
using Jalvivex.ClientApi;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientApi.Users;
using Jalvivex.ClientTerminal;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Resolver;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.ManualTradeControl;
using Jalvivex.ClientTerminal.Part.OrderTableControl;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Service.Orders;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Risks;
using Jalvivex.Risks.TraderState;
using Terminal.Tests.Shell;
using Xunit;
using static Terminal.Tests.Positions.AlertsServiceTests;

namespace Terminal.Tests.Framework
{
    public class NotifyAndEditorsTests
    {
        /// <summary>
        /// A view model made as its window makes it (the dependency-resolving proxy creator) announces what it sets on
        /// its virtual properties, once: the manual trade window's Trade with no symbol shows the refusal.
        /// </summary>
        [Fact]
        public void AViewModelFromTheProxyCreatorAnnouncesItsChanges()
        {
            Assert.Equal(new[] { "ResultDescription Symbol undefined" }, (string[])DesktopContext.Run(typeof(NotifyAndEditorsTests), nameof(Refusal)));
        }

        public static string[] Refusal()
        {
            var container = new WindsorContainer();
            container.Kernel.ProxyFactory = new DefaultProxyFactory(AutoNotifyUtils.PersistentProxyGenerator);
            container.Register(Component.For(typeof(ContextCheckingInterceptor<>)).LifestylePerThread(),
                Component.For<AutoNotifyPropertyChangedInterceptor>().LifestyleTransient(),
                Component.For<IManualTradeService>().Instance(Fake<IManualTradeService>()),
                Component.For<IUserService>().Instance(Fake<IUserService>()),
                Component.For<IGenericTraderStateProvider<IClientTraderState>>().Instance(Fake<IGenericTraderStateProvider<IClientTraderState>>()),
                Component.For<ITradingModeIdentity>().Instance(Fake<ITradingModeIdentity>()),
                Component.For<ILevel1Provider>().Instance(Fake<ILevel1Provider>()),
                Component.For<ExecutionWarmUpService>().Instance(new ExecutionWarmUpService(null, null, Fake<IServersMultiplexor>(), null)));
            var ui = Fake<IDispatcherProvider>(i => Thread.CurrentThread);
            using (new WindsorObjectResolver(container))
            {
                var model = ManualTradeControlViewModel.Create(ui);
                var changes = new List<string>();
                model.PropertyChanged += (sender, args) => changes.Add(args.PropertyName + " " + model.ResultDescription);
                model.ManualTradeCommand.Execute(null);
                return changes.ToArray();
            }
        }

        /// <summary>
        /// A double click on a resting order in the orders grid opens the replace window with the trader's execution
        /// service, and that service replaces the order: the grid's gate and the service's take the same status.
        /// </summary>
        [Fact]
        public void TheOrdersGridOpensTheReplaceWindowForAnOrderTheExecutionServiceReplaces()
        {
            Assert.Equal("o1", DesktopContext.Run(typeof(NotifyAndEditorsTests), nameof(ReplacedFromTheGrid)));
        }

        public static string ReplacedFromTheGrid()
        {
            var order = new Order { Id = "o1", TraderId = "t1", Symbol = "ABC~US", OrderType = OrderType.Limit, Status = OrderStatus.New, Price = 10 };
            var trades = Fake<ITradeStateProvider>(i => order);
            object sent = null;
            var service = new ExecutionService(null, Fake<ITimeService>(i => DateTime.UtcNow), null, null, null, null, null, null, null, null, trades,
                new OrderIdsGenerator(OrderSpace.None), Fake<IOrdersSender>(i => sent = i.Arguments[0]), null, "t1", false);
            IExecutionService opened = null;
            // the grid's view model makes a WPF collection view when constructed: it is taken unconstructed, with the
            // services that Init gives the double click, but not the one that opens the (WPF) window, where the call ends
            var grid = RuntimeHelpers.GetUninitializedObject(new ProxyGenerator().ProxyBuilder.CreateClassProxyType(typeof(OrderTableControlWpfViewModel), Type.EmptyTypes, ProxyGenerationOptions.Default));
            foreach (var (field, value) in new (string, object)[] { ("tradeStateProvider", trades), ("currentUserService", Fake<ICurrentUserService>(i => false)),
                ("executionServiceRouter", Fake<IExecutionServiceRouter>(i => opened = service)) })
                typeof(OrderTableControlWpfViewModel).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(grid, value);
            var row = OrdersRow.Create(order, "es1", "N1", Fake<ITickerInfoProvider>());
            row.UpdateFrom(order);
            try
            {
                ((IOrderTableControlWpfViewModelUI)grid).ShowReplaceOrderFormImpl(row);
            }
            catch (NullReferenceException)
            {
            }
            // the replace window's button
            opened?.ReplaceOrder(order.Id, 11, 0);
            return (sent as ReplaceOrder)?.OldId;
        }

        /// <summary>
        /// The hotkey editor's parameter and event editors come from the container as the program builds it, or have a
        /// constructor without parameters.
        /// </summary>
        [Fact]
        public void EveryHotkeyEditorCanBeMade()
        {
            Assert.Empty((string[])DesktopContext.Run(typeof(NotifyAndEditorsTests), nameof(EditorFaults)));
        }

        public static string[] EditorFaults()
        {
            var container = new WindsorContainer();
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            container.Install(new ClientApiInstaller(Product.Terminal), new DefaultInstaller(), new JalvivexApiInstaller("Jalvivex Terminal"),
                new TerminalInstaller(Path.Combine(Path.GetTempPath(), "settings.xml")));
            return typeof(TerminalInstaller).Assembly.GetTypes().SelectMany(t => t.GetCustomAttributes<EditorInterfaceAttribute>(false)).Select(a => a.EditorType)
                .Where(e => container.Kernel.GetHandler(e)?.CurrentState != HandlerState.Valid && e.GetConstructor(Type.EmptyTypes) == null)
                .Select(e => e.Name + " can't be made").ToArray();
        }
    }
}
