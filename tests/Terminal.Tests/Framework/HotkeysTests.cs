using System.Linq;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Settings;
using Terminal.Tests.Shell;
using Xunit;
using static Terminal.Tests.Positions.AlertsServiceTests;

namespace Terminal.Tests.Framework
{
    public class HotkeysTests
    {
        /// <summary>
        /// A hotkey switched off in the settings (as the hotkey windows' Enabled boxes do) no longer runs its command;
        /// switched on again, it runs: the default Alt+X of ExitApplication.
        /// </summary>
        [Fact]
        public void AHotkeyRunsAsItsSettingsSwitchIt()
        {
            Assert.Equal("0 1", DesktopContext.Run(typeof(HotkeysTests), nameof(RunsAfterSwitching)));
        }

        public static string RunsAfterSwitching()
        {
            var settings = (HotkeyManagerSettings)new HotkeyManagerSettingsInstaller().GetHardcodedDefaults(HotkeyManager.HotkeyManagerPersistId, null);
            var manager = new HotkeyManager(Fake<ISettingsManager>(i => settings));
            int runs = 0;
            var exit = Fake<IEventCommand>(i => i.Method.Name switch
            {
                "get_CommandId" => "ExitApplication",
                "get_Category" => new CommandCategoryInfo("Windows"),
                "Execute" => ++runs > 0,
                "SupportsContext" or "SupportsEventType" => true,
                _ => null
            });
            manager.RegisterCommandProvider(Fake<ICommandProvider>(i => new[] { exit }));
            RaisedEventHandler raise = null;
            manager.RegisterEventGenerator(Fake<IEventGenerator>(i => raise = (RaisedEventHandler)i.Arguments[0]));
            var binding = settings.Bindings.First(b => b.CommandId == "ExitApplication");
            var altX = binding.BoundEvents[0];

            binding.Enabled = HotkeyBindingEnabledState.Disabled;
            raise(null, new RaisedEventArgs(altX, null));
            var whenOff = runs;
            binding.Enabled = HotkeyBindingEnabledState.Enabled;
            raise(null, new RaisedEventArgs(altX, null));
            return whenOff + " " + runs;
        }
    }
}
