/*
 * Tests of the terminal's main window. Two facts pass a static body by name to DesktopContext.Run,
 * which invokes it where the WPF and Windows Forms types load, and then assert on the strings it
 * returns. Each body builds the window's models on fakes whose handlers record calls and pick
 * return values. A third fact calls SplittedFloat directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Castle.DynamicProxy;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Castle.Windsor.Proxy;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientTerminal;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Layout;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Resolver;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.ExecutionServerSettingsForm;
using Jalvivex.ClientTerminal.Part.MainForm;
using Jalvivex.ClientTerminal.Part.WindowMenu;
using Jalvivex.Common.Auth;
using Jalvivex.Risks.TraderState;
using Xunit;
using static Terminal.Tests.Positions.AlertsServiceTests;

namespace Terminal.Tests.Shell
{
    public class MainWindowTests
    {
        /// <summary>
        /// The main window's menu has an entry that opens each [MenuWindow] presenter the user may open, and none for a
        /// window the user may not; its Session menu exits through the main window and its Layouts menu exports and imports.
        /// </summary>
        [Fact]
        public void TheMenuOpensEveryWindowTheUserMayOpenAndHasExitAndTheLayoutItems()
        {
            // An empty array means every check in MenuFaults passed, and each fault is a sentence,
            // so a failure names what is wrong.
            Assert.Empty((string[])DesktopContext.Run(typeof(MainWindowTests), nameof(MenuFaults)));
        }

        /// <summary>
        /// Public, static and parameterless because Run finds it with GetMethod and invokes it with
        /// no instance and no arguments.
        /// </summary>
        public static string[] MenuFaults()
        {
            // Every presenter type passed to the window manager's Get, that is, every window a
            // menu command asked to open.
            var opened = new List<Type>();
            // Becomes true once the observer's Close is called.
            var closed = false;
            var windowManager = Fake<IWindowManagerEx>(i =>
            {
                // Reports only ExecutionServerSettingsFormPresenter as unavailable, so the menu
                // must leave that window out.
                if (i.Method.Name == nameof(IWindowManagerEx.IsAvailable))
                    return (Type)i.Arguments[0] != typeof(ExecutionServerSettingsFormPresenter);
                if (i.Method.Name == nameof(IWindowManager.Get))
                    opened.Add((Type)i.Arguments[0]);
                // Get and any other call receive a proxy of IManagedPresenter whose Quiet
                // interceptor does nothing.
                return new ProxyGenerator().CreateInterfaceProxyWithoutTarget(typeof(IManagedPresenter), new Quiet());
            });
            // Because of the |= operator, a later call to another method cannot reset closed once
            // Close has been seen.
            var observer = Fake<IMainFormObserver>(i => closed |= i.Method.Name == nameof(IMainFormObserver.Close));
            var model = new WindowMenuModel(windowManager, observer, Fake<ILayoutManager>(), Fake<ICloseMinimizeManager>());

            // Flattens the nested menus so that submenu entries are also executed and searched.
            var items = All(model.Menus).ToList();
            // Running each entry that has a presenter type makes the window manager's Get fill
            // opened.
            foreach (var item in items.Where(item => item.PresenterType != null))
                item.Command.Execute(null);
            // A fault arises when "was opened" equals "is the forbidden type". For example, an
            // allowed presenter that is never opened gives false == false, which yields "has no
            // entry".
            var faults = typeof(TerminalInstaller).Assembly.GetTypes().Where(t => t.IsDefined(typeof(MenuWindowAttribute), false))
                .Where(t => opened.Contains(t) == (t == typeof(ExecutionServerSettingsFormPresenter)))
                .Select(t => t.Name + (opened.Contains(t) ? " is offered" : " has no entry")).ToList();

            // Single throws unless there is exactly one "Exit Program" entry, so the test fails
            // outright instead of adding a fault.
            items.Single(item => item.Header == "Exit Program").Command.Execute(null);
            if (!closed)
                faults.Add("Exit does not close the main window");
            // Only the direct children of the single top-level "_Layouts" menu are checked.
            var layouts = model.Menus.Single(menu => menu.Header == "_Layouts").Children;
            // A header counts only if some item has it and its command can execute.
            faults.AddRange(new[] { "_Export Layout...", "_Import Layout..." }
                .Where(header => !layouts.Any(item => item.Header == header && item.Command.CanExecute(null))).Select(header => header + " is missing"));
            return faults.ToArray();
        }

        /// <summary>
        /// Never calls Proceed and never sets a return value.
        /// </summary>
        private class Quiet : IInterceptor
        {
            public void Intercept(IInvocation invocation) { }
        }

        /// <summary>
        /// Depth-first: each item comes before its children.
        /// </summary>
        private static IEnumerable<MenuItemModel> All(IEnumerable<MenuItemModel> items) =>
            items.SelectMany(item => new[] { item }.Concat(All(item.Children)));

        /// <summary>
        /// The main window's view model, made as the window makes it, shows each server's status from the servers
        /// multiplexor, and a status change reaches it; with no data server the tooltip says so.
        /// </summary>
        [Fact]
        public void TheMainWindowShowsEachServersStatusAndFollowsItsChanges()
        {
            // The five statuses and the tooltip as first shown, then the data server status after
            // the change.
            Assert.Equal(new[] { "LoggedIn LoggedIn LoggedIn LoggedIn LoggedIn No data servers received.", "Rejected" },
                (string[])DesktopContext.Run(typeof(MainWindowTests), nameof(ServerStatuses)));
        }

        public static string[] ServerStatuses()
        {
            // The fake reads this, and it is changed before the event is raised, so both the event
            // and the multiplexor report Rejected.
            var status = ServerConnectionStatus.LoggedIn;
            // The handler the model subscribes with, kept so the test can raise the event itself.
            EventHandler<ServerStatusChangedArgs> changed = null;
            var servers = Fake<IServersMultiplexor>(i =>
            {
                if (i.Method.Name == "add_ServerStatusChanged")
                    changed = (EventHandler<ServerStatusChangedArgs>)i.Arguments[0];
                // Only the data server status follows status; the other statuses stay LoggedIn.
                if (i.Method.ReturnType == typeof(ServerConnectionStatus))
                    return i.Method.Name == "get_DataServerStatus" ? status : ServerConnectionStatus.LoggedIn;
                // The server list is empty, and any other call returns null.
                return i.Method.ReturnType == typeof(ReadOnlyCollection<ServerStatusInfo>) ? new List<ServerStatusInfo>().AsReadOnly() : null;
            });
            var container = new WindsorContainer();
            // Components that take interceptors get their proxies from AutoNotify's persistent
            // generator.
            container.Kernel.ProxyFactory = new DefaultProxyFactory(AutoNotifyUtils.PersistentProxyGenerator);
            // MainFormModel's dependencies are fakes, and ContextCheckingInterceptor gets one
            // instance per thread.
            container.Register(Component.For(typeof(ContextCheckingInterceptor<>)).LifestylePerThread(),
                Component.For<AutoNotifyPropertyChangedInterceptor>().LifestyleTransient(),
                Component.For<MainFormModel>().LifestyleTransient(),
                Component.For<IServersMultiplexor>().Instance(servers),
                Component.For<ICurrentUserService>().Instance(Fake<ICurrentUserService>()),
                Component.For<IGenericTraderStateProvider<IClientTraderState>>().Instance(Fake<IGenericTraderStateProvider<IClientTraderState>>()),
                Component.For<IExecutionServerNamesProvider>().Instance(Fake<IExecutionServerNamesProvider>()),
                Component.For<ITradingModeIdentity>().Instance(Fake<ITradingModeIdentity>()));
            // the window's UI thread, here the test's own: what is dispatched to it runs at once
            var ui = Fake<IDispatcherProvider>(i => i.Method.Name == "get_DispatcherThread" ? Thread.CurrentThread
                : ((Delegate)i.Arguments[0]).DynamicInvoke(i.Arguments.Length > 4 ? (object[])i.Arguments[4] : null));
            // The model is made, read and changed while the resolver is in scope.
            using (new WindsorObjectResolver(container))
            {
                var model = MainFormViewModel.Create(ui).Model;
                var shown = string.Join(" ", model.DataServerStatus, model.ExecutionServerStatus, model.ServerManagerStatus,
                    model.FilterServerStatus, model.MessagingServerStatus, model.DataServerTooltip);
                // Set before raising the event.
                status = ServerConnectionStatus.Rejected;
                changed(servers, new ServerStatusChangedArgs("data", status, null, null));
                return new[] { shown, model.DataServerStatus.ToString() };
            }
        }

        [Fact]
        public void SplittedFloatKeepsTheSignOfAValueBetweenMinusOneAndZero()
        {
            // -0.5 has an integer part of 0, which carries no sign, so the sign has to survive in
            // the fraction.
            var split = Jalvivex.ClientTerminal.Part.MainControl.SplittedFloat.Get(-0.5);
            // Expects 0 before the point and -50 after it, that is, the half is kept as negative
            // hundredths.
            Assert.Equal((0L, -50L), (split.BeforePoint, split.AfterPoint));
        }
    }
}
