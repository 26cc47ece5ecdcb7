/*
 * Creates the first layout when none exists. ProduceDefaultLayoutIfNecessary returns early when
 * the noLayout flag is set or a layout already exists. Otherwise default order hotkeys are
 * appended to the hotkey settings. A layout factory is then picked from a machine-wide registry
 * value, and its ProduceLayout builds and saves the window settings. Finally the tracked windows
 * are handed to the layout manager as its default layout.
 */
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Input;
using Jalvivex.ClientApi;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.SystemEnvironment;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Order;
using Castle.Windsor;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Jalvivex.ClientTerminal.Framework.Layout
{
    // Produces default layout if there is none
    public class DefaultLayoutFactory
    {
        private readonly IWindsorContainer container;
        private readonly ILayoutManager layoutManager;
        private readonly ISettingsManager settingsManager;
        private readonly bool noLayout;

        public DefaultLayoutFactory(IWindsorContainer container, ILayoutManager layoutManager,
            IAuthenticationService authenticationService, ISettingsManager settingsManager, bool noLayout)
        {
            this.container = container;
            this.layoutManager = layoutManager;
            this.settingsManager = settingsManager;
            this.noLayout = noLayout;
        }

        /// <summary>
        /// Filled by SetupHotkeys and read by AddOrderHotkey, so SetupHotkeys has to run first or
        /// the Bindings access throws NullReferenceException.
        /// </summary>
        private HotkeyManagerSettings HotkeysSettings { get; set; }

        #region Layout factory methods

        public void ProduceDefaultLayoutIfNecessary()
        {
            if (noLayout)
                return;
            if (layoutManager.HasLayout)
                return;
            ProduceDefaultLayout();
        }

        private void ProduceDefaultLayout()
        {
            // Hotkeys are set up before any window settings are produced.
            SetupHotkeys();
            BaseLayoutFactory layoutFactory;
            // Reads a string under HKEY_LOCAL_MACHINE with null as the default. Exactly "Novice"
            // (case-sensitive) selects NoviceLayoutFactory, any other non-empty value selects
            // ProLayoutFactory, and a missing or empty value selects TraderLayoutFactory.
            var regLayoutType = RegistryUtils.GetHklmStringOrDefault(@"SOFTWARE\LorveFen\Jalvivex", "LayoutType", null);
            if (!string.IsNullOrEmpty(regLayoutType))
            {
                if (regLayoutType == "Novice")
                {
                    layoutFactory = new NoviceLayoutFactory(container);
                }
                else
                {
                    layoutFactory = new ProLayoutFactory(container);
                }
            }
            else
            {
                layoutFactory = new TraderLayoutFactory(container);
            }
            layoutFactory.ProduceLayout();
            // LayoutManagerSettings is read only after ProduceLayout, because it enumerates what
            // the factory tracked while producing the layout.
            layoutManager.SetDefaultLayout(layoutFactory.LayoutManagerSettings);
        }

        #endregion

        #region Hotkeys
        private void SetupHotkeys()
        {
            // The hotkey settings come from the settings manager under persist id "Hotkeys" with
            // no category. The bindings below are appended to whatever that object already holds,
            // with no duplicate check, so running this twice adds them twice.
            HotkeysSettings = (HotkeyManagerSettings)settingsManager.GetSettings(typeof(HotkeyManager), null, "Hotkeys");

            // Setup hotkeys
            AddOrderHotkey(new OrderCommandParameters
            {
                Name = Strings.T("Market on left click"),
                Mode = OrderCommandMode.LoadAndGo,
                Side = OrderCommandSide.OppositeLevel,
                OrderType = OrderCommandType.Market,
                QuantitySource = QuantitySource.FixedQuantity,
                FixedQuantity = 100,
                DisplayQuantitySource = QuantitySource.FixedQuantity,
                FixedDisplayQuantity = 100,
                QuantityUnit = QuantityUnit.Shares
            }, new MouseClickEvent(MouseButtons.Left, false, ModifierKeys.None)
                );

            // Right and middle clicks act on the clicked level. The right-click limit takes its
            // price from that level, while the stop sets no price source here. Only the three
            // mouse bindings carry a Name.
            AddOrderHotkey(new OrderCommandParameters
            {
                Name = Strings.T("Limit on right click"),
                Mode = OrderCommandMode.LoadAndGo,
                Side = OrderCommandSide.ClickedLevel,
                OrderType = OrderCommandType.Limit,
                LimitPriceSource = PriceSource.ClickedLevel,
            }, new MouseClickEvent(MouseButtons.Right, false, ModifierKeys.None)
                );

            AddOrderHotkey(new OrderCommandParameters
            {
                Name = Strings.T("Stop on middle click"),
                Mode = OrderCommandMode.LoadAndGo,
                Side = OrderCommandSide.ClickedLevel,
                OrderType = OrderCommandType.Stop,
            }, new MouseClickEvent(MouseButtons.Middle, false, ModifierKeys.None)
                );

            // F2/F3 and F9/F12 use Load mode for buy/sell limit and stop orders, while F5 and F8
            // use LoadAndGo for buy/sell market orders. None of these set a quantity source.
            AddOrderHotkey(new OrderCommandParameters
            {
                Mode = OrderCommandMode.Load,
                Side = OrderCommandSide.Buy,
                OrderType = OrderCommandType.Limit,
            }
                , new HotkeyEvent(Keys.F2));

            AddOrderHotkey(new OrderCommandParameters
            {
                Mode = OrderCommandMode.Load,
                Side = OrderCommandSide.Sell,
                OrderType = OrderCommandType.Limit,
            }
                , new HotkeyEvent(Keys.F3));

            AddOrderHotkey(new OrderCommandParameters
            {
                Mode = OrderCommandMode.LoadAndGo,
                Side = OrderCommandSide.Buy,
                OrderType = OrderCommandType.Market,
            }
                , new HotkeyEvent(Keys.F5));

            AddOrderHotkey(new OrderCommandParameters
            {
                Mode = OrderCommandMode.LoadAndGo,
                Side = OrderCommandSide.Sell,
                OrderType = OrderCommandType.Market,
            }
                , new HotkeyEvent(Keys.F8));

            AddOrderHotkey(new OrderCommandParameters
            {
                Mode = OrderCommandMode.Load,
                Side = OrderCommandSide.Buy,
                OrderType = OrderCommandType.Stop,
            }
                , new HotkeyEvent(Keys.F9));

            AddOrderHotkey(new OrderCommandParameters
            {
                Mode = OrderCommandMode.Load,
                Side = OrderCommandSide.Sell,
                OrderType = OrderCommandType.Stop,
            }
                , new HotkeyEvent(Keys.F12));
        }

        /// <summary>
        /// Each binding is created Disabled with the "SendOrder" command and an empty event
        /// collection. It is added to the settings before its event is attached, and a null event
        /// leaves it with no bound event.
        /// </summary>
        private HotkeyBindingItem AddOrderHotkey(OrderCommandParameters orderCommandParameters, IEvent hotkeyEvent)
        {
            var hotkeySettings = new HotkeyBindingItem
            {
                Enabled = HotkeyBindingEnabledState.Disabled,
                CommandId = "SendOrder",
                BoundEvents = new ObservableCollection<IEvent>(),
                CommandParameters = orderCommandParameters,
            };
            HotkeysSettings.Bindings.Add(hotkeySettings);

            if (hotkeyEvent != null)
                hotkeySettings.BoundEvents.Add(hotkeyEvent);

            return hotkeySettings;
        }
        #endregion
    }
}
