/*
 * Builds the settings UI for Level 2 windows in two steps: SetUpSettingsGroup labels the settings
 * group and gives it the shared id "AllLevel2", and BuildSettingPane fills an editor pane with one
 * editor per configurable value. The pane build casts the generic ISettings to Level2FormSettings.
 * It then binds editors to that object and to the setting objects nested in it: window, order
 * entry, static and dynamic Level 2 views, and the Level 1 and position row grids. The only state
 * held is the link manager given to the constructor, which the link group editor uses.
 */
using System;
using System.Linq.Expressions;
using Jalvivex.Config.Enums;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.Level2Control;
using Jalvivex.ClientTerminal.Part.Level2Form;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Pane;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColorCollectionEditor;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColumnsCollectionEditor;
using Jalvivex.ClientTerminal.Part.SendOrderControl;
using Jalvivex.ClientTerminal.CustomControl.Grid;

namespace Jalvivex.ClientTerminal.Part.Level2Form
{
    /// <summary>
    /// Holds no per-window state besides the injected link manager, so the same instance can build
    /// panes for different settings objects one after another.
    /// </summary>
    public class Level2FormSettingsInterfaceInstaller : ISettingsInterfaceInstaller
    {
        /// <summary>
        /// Read on every BuildSettingPane call and passed to AddLinkGroupEditor together with the
        /// window's PersistId; being readonly, it is never replaced after construction.
        /// </summary>
        private readonly ILinkManager linkManager;

        public Level2FormSettingsInterfaceInstaller(ILinkManager linkManager)
        {
            // There is no null check, so a null manager is stored as given and reaches
            // AddLinkGroupEditor on the next pane build.
            this.linkManager = linkManager;
        }

        /// <summary>
        /// Sets up how the group is presented, not its editors. The group label is Strings.T("Level
        /// 2"), the group item id and the persist id are both "AllLevel2", the persist id has the
        /// caption "All windows", and ShowOpenWindows is enabled.
        /// </summary>
        public void SetUpSettingsGroup(IGroupSettingsObject settings, Type windowType)
        {
            // Each call returns an object that accepts the next call, which lets the four calls
            // chain. The lone semicolon on the following line ends the chain, so further calls can
            // be added above it without touching it.
            settings
                .SetGroupName(Strings.T("Level 2"))
                .ShowGroupItemId("AllLevel2", null)
                .ShowPersistId("AllLevel2", null, Strings.T("All windows"))
                .ShowOpenWindows(true)
                ;
        }

        /// <summary>
        /// Binds every editor to the Level2FormSettings instance or one of its nested setting
        /// objects. Each editor is given the owner object together with a lambda that reads a
        /// property of that same owner, for example casted.SendOrderControlSettings with
        /// NumPudMultiplier. Keep these pairs in step when adding or moving an editor.
        /// </summary>
        public void BuildSettingPane(IEditorPane editorPane, ISettings settings, Type windowType)
        {
            // This is a direct cast, so any other ISettings implementation throws
            // InvalidCastException here. A null settings passes the cast but then throws
            // NullReferenceException when casted.WindowSettings is evaluated as the first editor's
            // argument.
            var casted = (Level2FormSettings)settings;
            // A single fluent chain in which each Add call returns the pane for the next call, so
            // editors are added in exactly the order written. The groups run: window and link
            // options, order entry, column layouts, keyboard behaviour, per-market size units and
            // share fields, static Level 2 colours and font, "Dynamic view" entries, then default
            // quantity rules. Labels built from "{0}" templates join a prefix with a second
            // Strings.T result, and market names come from DisplayNameHelper applied to
            // MajorMarkets values.
            editorPane
                .AddBoolEditor(Strings.T("Always on top"),
                               casted.WindowSettings, () => casted.WindowSettings.TopMost)
                .AddLinkGroupEditor(Strings.T("Link group"), linkManager, settings.PersistId)
                .AddIntegerUpDownEditor(Strings.T("NumPud OE multiplier"),
                                        casted.SendOrderControlSettings, () => casted.SendOrderControlSettings.NumPudMultiplier, 0, int.MaxValue, 100)
                .AddEnumEditor(Strings.T("Order entry view tools"),
                               casted.SendOrderControlSettings, () => casted.SendOrderControlSettings.HeaderDisplayType)
                .AddColumnsCollectionEditor(Strings.T("Order and Visibility of the Columns"),
                                            casted.StaticLevel2Settings.GridSettings.ColumnSettings, "Header", "Visible")
                .AddColumnsCollectionEditor(Strings.T("Order and Visibility of fields: {0}", Strings.T("level1 tab")),
                                            casted.Level1ControlSettings.GridSettings.ColumnSettings, "Header", "Visible")
                .AddColumnsCollectionEditor(Strings.T("Order and Visibility of fields: {0}", Strings.T("position row tab")),
                                            casted.PositionRowControlSettings.GridSettings.ColumnSettings, "Header", "Visible")
                .AddBoolEditor(Strings.T("Send order by pressing Enter"),
                               casted, () => casted.SendOrderWithEnter)
                .AddBoolEditor(Strings.T("Pressing letters on the keyboard edits the ticker"),
                               casted, () => casted.LettersEditTicker)
                .AddBoolEditor(Strings.T("Pressing numbers on the numpad edits the Quantity"),
                               casted, () => casted.IsNumpadEditsQty)
                .AddEnumEditor(Strings.T("Type"),
                               casted, () => casted.Type)
                .AddEnumEditor(Strings.T("Show Size on {0} market in", DisplayNameHelper.GetEnumValueDisplayName(MajorMarkets.USMARKET)),
                               casted, () => casted.UsSizeUnits)
                .AddEnumEditor(Strings.T("Show Size on {0} market in", DisplayNameHelper.GetEnumValueDisplayName(MajorMarkets.UTEX)),
                               casted, () => casted.UtexSizeUnits)
                .AddEnumEditor(Strings.T("Show Size on {0} market in", DisplayNameHelper.GetEnumValueDisplayName(MajorMarkets.UTEXUSDT)),
                               casted, () => casted.UtexSizeUnits)
                .AddBoolEditor(Strings.T("Show own orders"),
                               casted.StaticLevel2Settings, () => casted.StaticLevel2Settings.ShowOrders)
                .AddBoolEditor(Strings.T("Show quantity fields in shares on {0} market", DisplayNameHelper.GetEnumValueDisplayName(MajorMarkets.USMARKET)),
                               casted.SendOrderControlSettings, () => casted.SendOrderControlSettings.UsShowSharesQuantityFields)
                .AddBoolEditor(Strings.T("Show quantity fields in shares on {0} market", DisplayNameHelper.GetEnumValueDisplayName(MajorMarkets.UTEX)),
                               casted.SendOrderControlSettings, () => casted.SendOrderControlSettings.UtexShowSharesQuantityFields)
                .AddBoolEditor(Strings.T("Show quantity fields in shares on {0} market", DisplayNameHelper.GetEnumValueDisplayName(MajorMarkets.UTEXUSDT)),
                               casted.SendOrderControlSettings, () => casted.SendOrderControlSettings.UtexShowSharesQuantityFields)
                .AddColumnsCollectionEditor(Strings.T("Allowed MM:"), casted.StaticLevel2Settings.AllowedMMs, "Header", "Visible")
                .AddEnumEditor(Strings.T("Color scheme"), casted.StaticLevel2Settings, () => casted.StaticLevel2Settings.ColorScheme)
                .AddIntegerUpDownEditor(Strings.T("Heatmap threshold"), casted.StaticLevel2Settings, () => casted.StaticLevel2Settings.HeatMapThresHold, 0, int.MaxValue, 10)
                .AddColorEditor(Strings.T("Best ask background color"),
                                casted.StaticLevel2Settings, () => casted.StaticLevel2Settings.BestAskColor,
                                false)
                .AddColorEditor(Strings.T("Best bid background color"),
                                casted.StaticLevel2Settings, () => casted.StaticLevel2Settings.BestBidColor, false)
                .AddColorEditor(Strings.T("Bid background color"),
                                casted.StaticLevel2Settings, () => casted.StaticLevel2Settings.BidColor, false)
                .AddColorEditor(Strings.T("Ask background color"),
                                casted.StaticLevel2Settings, () => casted.StaticLevel2Settings.AskColor, false)
                .AddColorEditor(Strings.T("Most Saturated BidColor"),
                                casted.StaticLevel2Settings, () => casted.StaticLevel2Settings.BidSaturatedColor, false)
                .AddColorEditor(Strings.T("Most Saturated AskColor"),
                                casted.StaticLevel2Settings, () => casted.StaticLevel2Settings.AskSaturatedColor, false)
                .AddColorCollectionEditor(Strings.T("Price level colors:"),
                                          casted.StaticLevel2Settings.PriceLevelItems, "BackColor")
                .AddColorEditor(Strings.T("Font color"),
                                casted.StaticLevel2Settings, () => casted.StaticLevel2Settings.FontColor, false)
                .AddFontEditor(Strings.T("Basic font"),
                               casted.StaticLevel2Settings, () => casted.StaticLevel2Settings.Font)

                .AddFontEditor(Strings.T("Dynamic view: {0}", Strings.T("Basic font")),
                               casted.DynamicLevel2Settings, () => casted.DynamicLevel2Settings.BasicFont)
                .AddColorEditor(Strings.T("Dynamic view: {0}", Strings.T("Text color")),
                                casted.DynamicLevel2Settings, () => casted.DynamicLevel2Settings.TextColor, false)
                .AddColorEditor(Strings.T("Dynamic view: {0}", Strings.T("Best ask background color")),
                                casted.DynamicLevel2Settings, () => casted.DynamicLevel2Settings.BestAskColor, false)
                .AddColorEditor(Strings.T("Dynamic view: {0}", Strings.T("Best bid background color")),
                                casted.DynamicLevel2Settings, () => casted.DynamicLevel2Settings.BestBidColor, false)
                .AddColorEditor(Strings.T("Dynamic view: {0}", Strings.T("Bid background color")),
                                casted.DynamicLevel2Settings, () => casted.DynamicLevel2Settings.BidColor, false)
                .AddColorEditor(Strings.T("Dynamic view: {0}", Strings.T("Ask background color")),
                                casted.DynamicLevel2Settings, () => casted.DynamicLevel2Settings.AskColor,false)
                .AddColorEditor(Strings.T("Dynamic view: {0}", Strings.T("Highlight background color")),
                                casted.DynamicLevel2Settings, () => casted.DynamicLevel2Settings.HighlightColor, true)
                .AddColorEditor(Strings.T("Dynamic view: {0}", Strings.T("Spread background color")),
                                casted.DynamicLevel2Settings, () => casted.DynamicLevel2Settings.SpreadBackgroudColor, false)
                .AddColorEditor(Strings.T("Dynamic view: {0}", Strings.T("Free level background color")),
                                casted.DynamicLevel2Settings, () => casted.DynamicLevel2Settings.FreeLevelBackgroudColor, false)
                .AddColorEditor(Strings.T("Dynamic view: {0}", Strings.T("Volume bar color")),
                                casted.DynamicLevel2Settings, () => casted.DynamicLevel2Settings.VolumeBarColor, false)
                .AddColorEditor(Strings.T("Dynamic view: {0}", Strings.T("Unrealized area color")),
                                casted.DynamicLevel2Settings, () => casted.DynamicLevel2Settings.UnrealizedAreaColor, false)
                .AddColorEditor(Strings.T("Dynamic view: {0}", Strings.T("Own order level color")),
                                casted.DynamicLevel2Settings, () => casted.DynamicLevel2Settings.OwnOrderQuoteColor, true)
                .AddDecimalUpDownEditor(Strings.T("Dynamic view: {0}", Strings.T("Percents for Automatic Centering")),
                                        casted.DynamicLevel2Settings, () => casted.DynamicLevel2Settings.AutoCenteringPercents, 0, 100, 5)
                .AddIntegerUpDownEditor(Strings.T("Dynamic view: {0}", Strings.T("Maximum fill volume")),
                                        casted.DynamicLevel2Settings, () => casted.DynamicLevel2Settings.MinVolumeSizeToFillAllTheSpace, 0, int.MaxValue, 10)
                .AddIntegerUpDownEditor(Strings.T("Default quantity: {0}", Strings.T("if openning position")),
                                        casted, () => casted.IfOpeningPosition, 0, int.MaxValue, 10)
                .AddIntegerUpDownEditor(Strings.T("Default quantity: {0}", Strings.T("if increasing position")),
                                        casted, () => casted.IfIncreasingPosition, 0, int.MaxValue, 10)
                .AddBoolEditor(Strings.T("Default quantity: {0}", Strings.T("use % of position if increasing")),
                               casted, () => casted.IsIncreasingQtyRelative)
                .AddIntegerUpDownEditor(Strings.T("Default quantity: {0}", Strings.T("if decreasing position")),
                                        casted, () => casted.IfDecreasingPosition, 0, int.MaxValue, 10)
                .AddBoolEditor(Strings.T("Default quantity: {0}", Strings.T("use % of position if decreasing")),
                               casted, () => casted.IsDecreasingQtyRelative);
        }
    }
}
