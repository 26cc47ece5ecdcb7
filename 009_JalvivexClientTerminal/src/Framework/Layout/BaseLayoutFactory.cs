/*
 * Builds default window settings for a layout and places the windows on the primary screen.
 * Subclasses implement ProduceLayout by calling the ProduceDefault…Settings helpers. Each helper
 * gets settings from the settings manager, saves them to storage at once and records them in a
 * dictionary. The subclass then calls SetWindowDimensions and Link to size and group those
 * windows. SetWindowDimensions turns percentages of the primary working area, captured in the
 * constructor, into pixels, snaps them to the grid and rescales them into WPF units. After
 * ProduceLayout, LayoutManagerSettings yields one item per tracked window for the layout manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Manager.Views.Sticky;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Wpf.Converters;
using Jalvivex.ClientTerminal.Part.ChartFormSciChart;
using Jalvivex.ClientTerminal.Part.Clock;
using Jalvivex.ClientTerminal.Part.CompositeOrderTableForm;
using Jalvivex.ClientTerminal.Part.Level2Form;
using Jalvivex.ClientTerminal.Part.MainForm;
using Jalvivex.ClientTerminal.Part.NewHighNewLowForm;
using Jalvivex.ClientTerminal.Part.PositionsForm;
using Jalvivex.ClientTerminal.Part.TimeSalesForm;
using Jalvivex.ClientTerminal.Part.WatchListForm;
using Castle.Windsor;
using Size = System.Drawing.Size;

namespace Jalvivex.ClientTerminal.Framework.Layout
{
    public abstract class BaseLayoutFactory
    {
        /// <summary>
        /// Keyed by the settings instance the manager returned, so Dictionary.Add throws if the
        /// same instance is tracked twice. Each value keeps the presenter type and category needed
        /// to build the layout manager entry.
        /// </summary>
        private readonly Dictionary<ISettings, WindowLayoutSettings> trackedSettings =
            new Dictionary<ISettings, WindowLayoutSettings>();
        private readonly ISettingsManager settingsManager;
        private readonly ISettingsStorage settingsStorage;
        private readonly GridSticker sticker;
        /// <summary>
        /// Captured once, so every window of a layout is placed relative to the primary screen's
        /// working area, in pixels, as it was at construction.
        /// </summary>
        private System.Drawing.Rectangle primaryDisplayWorkArea;

        protected BaseLayoutFactory(IWindsorContainer container)
        {
            settingsManager = container.Resolve<ISettingsManager>();
            settingsStorage = container.Resolve<ISettingsStorage>();
            primaryDisplayWorkArea = Screen.PrimaryScreen.WorkingArea;

            var closeMinimizeManager = container.Resolve<ICloseMinimizeManager>();
            // The grid steps are the snap steps exposed by the close-minimize manager, so default
            // windows line up on that same grid.
            sticker = new GridSticker
            {
                HorizontalStep = closeMinimizeManager.SnapGridHorizontalStepPixels,
                VerticalStep = closeMinimizeManager.SnapGridVerticalStepPixels
            };
        }

        public IEnumerable<WindowListItem> LayoutManagerSettings
        {
            get
            {
                // Deferred Select: each enumeration calls ToLayoutManagerSettings again on the
                // entries tracked at that moment, so it is read after ProduceLayout has finished.
                return trackedSettings.Values.Select(settings => settings.ToLayoutManagerSettings());
            }
        }

        public abstract void ProduceLayout();

        /// <summary>
        /// Adds the window's persist id to the group's items and copies the group's LinkId onto the
        /// window. The cast throws InvalidCastException for settings that are not linkable.
        /// </summary>
        protected void Link(ISettings windowSettings, ILinkGroupSettings linkGroup)
        {
            linkGroup.Items.Add(windowSettings.PersistId);
            ((ILinkableWindowPresenterSettings)windowSettings).LinkId = linkGroup.LinkId;
        }

        /// <summary>
        /// Shared path for every ProduceDefault… helper. The presenter type selects which settings
        /// the manager returns. The settings are saved under their PersistId before the caller
        /// adjusts them. The pair is then tracked so LayoutManagerSettings can list it.
        /// </summary>
        protected TSettings ProduceDefaultWindowSetting<TPresenter, TSettings>(string categoryId, string persistId)
            where TPresenter : IManagedPresenter
            where TSettings : ISettings
        {
            var presenterType = typeof(TPresenter);
            var settings = (TSettings)settingsManager.GetSettings(presenterType, categoryId, persistId);
            var layoutSettings = new WindowLayoutSettings(presenterType, categoryId, settings);
            settingsStorage.Save(settings.PersistId, settings);
            trackedSettings.Add(settings, layoutSettings);
            return settings;
        }

        /// <summary>
        /// Main, orders-and-executions and positions use a null category and a fixed persist id.
        /// The other helpers use a category and a fresh Guid, so each call to them yields a
        /// distinct persist id and window.
        /// </summary>
        protected MainFormSettings ProduceDefaultMainFormSettings()
        {
            return ProduceDefaultWindowSetting<MainFormPresenter, MainFormSettings>(null, "Main");
        }

        protected WatchListFormSettings ProduceDefaultWatchListFormSettings()
        {
            return ProduceDefaultWindowSetting<WatchListFormPresenter, WatchListFormSettings>(
                "WatchList", Guid.NewGuid().ToString());
        }

        protected CompositeOrderTablesFormSettings ProduceDefaultOrdersAndExecutionsSettings()
        {
            return ProduceDefaultWindowSetting<CompositeOrderTablesFormPresenter, CompositeOrderTablesFormSettings>(
                null, "OrdersAndExecutionsForm");
        }

        protected Level2FormSettings ProduceDefaultLevel2FormSettings()
        {
            return ProduceDefaultWindowSetting<Level2FormPresenter, Level2FormSettings>(
                "AllLevel2", Guid.NewGuid().ToString());
        }

        protected ClockSettings ProduceDefaultClockFormSettings()
        {
            return ProduceDefaultWindowSetting<ClockPresenter, ClockSettings>("Clock",
                                                                              Guid.NewGuid().ToString());
        }

        protected TimeSalesFormSettings ProduceDefaultTimeSalesFormSettings()
        {
            return ProduceDefaultWindowSetting<TimeSalesFormPresenter, TimeSalesFormSettings>(
                "TimeSales", Guid.NewGuid().ToString());
        }

        protected NewHighNewLowFormSettings ProduceDefaultNewHighNewLowFormSettings()
        {
            return ProduceDefaultWindowSetting<NewHighNewLowFormPresenter, NewHighNewLowFormSettings>(
                "NewHighNewLow", Guid.NewGuid().ToString());
        }

        protected ChartFormSettings ProduceDefaultChartFormSettings()
        {
            return ProduceDefaultWindowSetting<ChartFormPresenter, ChartFormSettings>(
                "Charts2", Guid.NewGuid().ToString());
        }

        protected PositionsFormSettings ProduceDefaultPositionsFormSettings()
        {
            return ProduceDefaultWindowSetting<PositionsFormPresenter, PositionsFormSettings>(
                null, "PositionsForm");
        }

        /// <summary>
        /// Arguments are percentages of the primary working area, each rounded up separately. With
        /// an area at (0,0) of 1920×1040 and arguments 11, 80, 52, 20: Top = ceil(114.4) = 115,
        /// Height = ceil(540.8) = 541, Left = 1536, Width = 384 pixels. Because each value is
        /// rounded up on its own, a window can end one pixel past the next window's top.
        /// </summary>
        protected void SetWindowDimensions(IWindowPositionSettingsFrontend windowSettings, double topPercent,
                                           double leftPercent, double heightPercent, double widthPercent)
        {
            var rect = new Rect
            {
                Top = primaryDisplayWorkArea.Top + (int)Math.Ceiling(primaryDisplayWorkArea.Height * topPercent / 100),
                Height = (int)Math.Ceiling(primaryDisplayWorkArea.Height * heightPercent / 100),

                Left = primaryDisplayWorkArea.Left + (int)Math.Ceiling(primaryDisplayWorkArea.Width * leftPercent / 100),
                Width = (int)Math.Ceiling(primaryDisplayWorkArea.Width * widthPercent / 100)
            };


            // Make it sticked the grid
            Rect stickedRect = sticker.StickRectOnResizeToGrid(rect);

            // Set to false before the coordinates are written. The snapped rectangle is then
            // stored in WPF units, with each axis scaled by its own ratio.
            windowSettings.UseDefaultPosition = false;
            windowSettings.Top = PixelsToPoints(stickedRect.Top, LengthDirection.Vertical);
            windowSettings.Height = PixelsToPoints(stickedRect.Height, LengthDirection.Vertical);
            windowSettings.Left = PixelsToPoints(stickedRect.Left, LengthDirection.Horizontal);
            windowSettings.Width = PixelsToPoints(stickedRect.Width, LengthDirection.Horizontal);
        }

        /// <summary>
        /// This method is :(
        /// Wpf works with lengths in points, but as I understood points don't map linearly
        /// onto resolution for some reason. So I hacked up this magic. It maps desired resolution
        /// to WPF lengths, but it has nothing in common with real points per inch or something.
        /// Ex. in 1.5K monitors 1024 == 682 and 1280 == 853.
        /// </summary>
        private double PixelsToPoints(int pixels, LengthDirection direction)
        {
            if (direction == LengthDirection.Horizontal)
            {
                // Scales by the ratio of the WPF work area (device-independent units) to the
                // captured WinForms working area (pixels) on the same axis. For example, a
                // 1920-pixel width that WPF reports as 1280 turns 384 pixels into 384 × 1280 /
                // 1920 = 256.
                return pixels * System.Windows.SystemParameters.WorkArea.Width / primaryDisplayWorkArea.Width;
            }
            return pixels * System.Windows.SystemParameters.WorkArea.Height / primaryDisplayWorkArea.Height;
        }
    }
}
