/*
 * Checks shell services. The window restriction manager is tested against role, product and
 * trading mode. The hotkey conflict service is tested with a settings backend filled by hand, and
 * the layout settings are written to XML and read back. The container's installers are checked by
 * running MissingDependencies inside DesktopContext, which returns the list of unmet needs for an
 * xUnit fact to expect empty. Fakes come from AlertsServiceTests through a static import.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Castle.MicroKernel;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using Jalvivex.ClientApi;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientTerminal;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Conflicts;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Layout;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Manager.Restrictions;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Terminal.Tests.Framework.Settings;
using static Terminal.Tests.Positions.AlertsServiceTests;
using Xunit;

namespace Terminal.Tests.Shell
{
    public class ShellTests
    {
        /// <summary>
        /// Needs the manager rule alone.
        /// </summary>
        [IsRestrictedTo(RestrictionRules.IsManager)] private class ManagerWindow { }
        /// <summary>
        /// Carries two restriction masks, each with one rule.
        /// </summary>
        [IsRestrictedTo(RestrictionRules.IsDerbyManager, RestrictionRules.IsDemo)] private class DerbyManagerOrDemoWindow { }
        /// <summary>
        /// Carries no restriction, so any user may open it.
        /// </summary>
        private class OpenWindow { }

        private static WindowRestrictionManager Restrictions(UserRole role, Product product, TradingMode mode)
        {
            var user = new ImmutableUserInfo("1", "login", role, DateTime.MinValue, DateTime.MaxValue, null);
            // Each fake answers every member with one value. The authentication service gives the
            // product, the user service the user, and the mode identity the mode.
            return new WindowRestrictionManager(
                Fake<IAuthenticationService>(i => product), Fake<ICurrentUserService>(i => user), Fake<ITradingModeIdentity>(i => mode));
        }

        [Fact]
        public void WindowsAreRestrictedByRoleAndProduct()
        {
            var trader = Restrictions(UserRole.Trader, Product.Terminal, TradingMode.RealMoney);
            var superManager = Restrictions(UserRole.SuperManager, Product.Terminal, TradingMode.RealMoney);
            var derbyManager = Restrictions(UserRole.Manager, Product.TerminalDerby, TradingMode.RealMoney);
            var demoTrader = Restrictions(UserRole.Trader, Product.Terminal, TradingMode.Simulation);

            Assert.True(trader.IsAvailable(typeof(OpenWindow)));
            Assert.False(trader.IsAvailable(typeof(ManagerWindow)));
            // A super manager is expected to pass the manager rule.
            Assert.True(superManager.IsAvailable(typeof(ManagerWindow)));
            // rules in one mask must all hold, masks are alternatives
            Assert.False(superManager.IsAvailable(typeof(DerbyManagerOrDemoWindow)));
            // A manager on the derby product meets the first mask, and a trader in simulation
            // meets the second.
            Assert.True(derbyManager.IsAvailable(typeof(DerbyManagerOrDemoWindow)));
            Assert.True(demoTrader.IsAvailable(typeof(DerbyManagerOrDemoWindow)));
        }

        /// <summary>
        /// Two KeyEvents with the same Key are equal under the struct's default Equals. The test
        /// expects a fresh KeyEvent with the same Key to be taken as the bound event.
        /// </summary>
        private struct KeyEvent : IEvent
        {
            public int Key;
            public string UserFriendlyName => Key.ToString();
        }

        private static HotkeyBindingItem Binding(HotkeyBindingEnabledState state, params int[] keys)
        {
            // Every binding gets command id C, so the bindings differ only by enabled state and
            // keys.
            return new HotkeyBindingItem { Enabled = state, CommandId = "C", BoundEvents = new ObservableCollection<IEvent>(keys.Select(k => (IEvent)new KeyEvent { Key = k })) };
        }

        [Fact]
        public void AnEventConflictsOnlyWithTheSameEventOfAnotherBindingThatIsNotDisabled()
        {
            // the stored defaults name Windows Forms keys, so the backend is made without them
            var backend = (HotkeyManagerSettingsBackend)RuntimeHelpers.GetUninitializedObject(typeof(HotkeyManagerSettingsBackend));
            // Key 1 is also bound by another enabled binding, while key 2 is bound elsewhere only
            // by a disabled one.
            var mine = Binding(HotkeyBindingEnabledState.Enabled, 1, 2);
            backend.Bindings = new List<HotkeyBindingItem> { mine, Binding(HotkeyBindingEnabledState.Enabled, 1), Binding(HotkeyBindingEnabledState.Disabled, 2) };
            // GetUninitializedObject runs no constructor, so every field stays zero or null until
            // it is set here.
            backend.BindingsHasValue = true;
            backend.PersistId = "Hotkeys";
            var service = new HotkeyConflictService();
            service.Start((HotkeyManagerSettings)backend.WrapBackend());

            Assert.True(service.IsConflicting(mine, new KeyEvent { Key = 1 }));
            Assert.False(service.IsConflicting(mine, new KeyEvent { Key = 2 }));
            Assert.False(service.IsConflicting(mine, new KeyEvent { Key = 3 }));
            // After Stop, even key 1 is no longer reported as conflicting.
            service.Stop();
            Assert.False(service.IsConflicting(mine, new KeyEvent { Key = 1 }));
        }

        [Fact]
        public void TheLayoutIsSavedAndRestored()
        {
            // Visible set to false and a parameters dictionary show that values other than the
            // defaults survive the round trip.
            var window = new WindowListItem { PresenterType = typeof(OpenWindow), Parameters = new Dictionary<string, object> { { "Ticker", "AAPL" } }, SettingsPersistId = "Chart1", SettingsCategoryId = "Charts", Visible = false };
            var layout = new LayoutManagerSettingsBackend { PersistId = LayoutManager.LayoutManagerPersistId, OpenWindows = { window }, OpenWindowsHasValue = true, FirstStart = false, FirstStartHasValue = true };
            var stream = new MemoryStream();
            XmlSettingsStorage.DoSaveToStream(new Dictionary<string, ISettingsBackend> { { layout.PersistId, layout } }, stream);
            // Rewinds the stream so reading starts at the written XML.
            stream.Position = 0;

            // The read settings are looked up by the layout manager's persist id and must come
            // back as the same backend type.
            var read = Assert.IsType<LayoutManagerSettingsBackend>(ReadingStorage.Read(stream)[LayoutManager.LayoutManagerPersistId]);
            var restored = Assert.Single(read.OpenWindows);
            Assert.Equal((typeof(OpenWindow), "Chart1", "Charts", false), (restored.PresenterType, restored.SettingsPersistId, restored.SettingsCategoryId, restored.Visible));
            Assert.Equal("AAPL", restored.Parameters["Ticker"]);
            Assert.False(read.FirstStart);
        }

        /// <summary>
        /// Every registered component has what its constructor asks for, and every window of the menu and every installer
        /// that the menu and the settings window ask the container for is registered:
        /// the installers of the terminal's start, checked on the container's handlers (no component is made).
        /// </summary>
        [Fact]
        public void TheInstallersRegisterEveryDependency()
        {
            // Run gives its result back as object. An empty array means no dependency, window or
            // installer is missing.
            Assert.Empty((string[])DesktopContext.Run(typeof(ShellTests), nameof(MissingDependencies)));
        }

        public static string[] MissingDependencies()
        {
            var container = new WindsorContainer();
            // With true, Windsor's CollectionResolver also satisfies a constructor that asks for a
            // collection of a service with no registrations, giving it an empty collection.
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            // The terminal installer gets a settings path in the temp folder. All four installers
            // go into one container, so dependencies are checked across all of them.
            container.Install(new ClientApiInstaller(Product.Terminal), new DefaultInstaller(), new JalvivexApiInstaller("Jalvivex Terminal"),
                new TerminalInstaller(Path.Combine(Path.GetTempPath(), "settings.xml")));

            // as in the ClientApi's own test, only its data providers wait, for the settings they are made with;
            // presenters get their window's parameters from the window manager
            return container.Kernel.GetAssignableHandlers(typeof(object)).Where(h => h.CurrentState != HandlerState.Valid)
                .SelectMany(h => h.ComponentModel.Constructors.SelectMany(c => c.Dependencies)
                    .Where(d => !d.IsOptional && !d.TargetItemType.Name.EndsWith("Settings") && d.DependencyKey != "parameters" && !container.Kernel.HasComponent(d.TargetItemType))
                    .Select(d => h.ComponentModel.Implementation.Name + " needs " + d.TargetItemType.Name))
                .Concat(typeof(TerminalInstaller).Assembly.GetTypes().Where(t => t.IsDefined(typeof(MenuWindowAttribute), false) && !container.Kernel.HasComponent(t))
                    .Select(t => t.Name + " is not registered"))
                // the menu's preset installers and the settings window's installers come from the container, or are made with new
                .Concat(typeof(TerminalInstaller).Assembly.GetTypes().SelectMany(t => t.GetCustomAttributes<MenuWindowAttribute>(false).Select(a => a.PresetInstaller)
                        .Concat(t.GetCustomAttributes<SettingsInterfaceInstallerTypeAttribute>(false).Select(a => a.InstallerType)))
                    .Where(t => t != null && t.GetConstructor(Type.EmptyTypes) == null && !container.Kernel.HasComponent(t))
                    .Select(t => t.Name + " is not registered")).ToArray();
        }
    }
}
