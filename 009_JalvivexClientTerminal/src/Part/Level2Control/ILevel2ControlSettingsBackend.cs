/*
 * Backend form of the level 2 control settings. Each of the nineteen values in
 * ILevel2ControlSettings has a matching HasValue flag here. The two item lists, price-level colors
 * and allowed MMs, are plain settable List objects with flags of their own, while the grid
 * settings object has no flag. A value added to the shared interface needs its flag added here as
 * well.
 */
using System.Collections.Generic;

using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.Level2Control
{
    public interface ILevel2ControlSettingsBackend : ILevel2ControlSettings, ISettingsBackend
    {
        List<Level2BackColorItem> PriceLevelItems { get; set; }
        bool PriceLevelItemsHasValue { get; set; }
        bool StopOrderColorHasValue { get; set; }
        bool BasicOrderColorHasValue { get; set; }
        bool BestBidColorHasValue { get; set; }
        bool BestAskColorHasValue { get; set; }
        bool BidColorHasValue { get; set; }
        bool AskColorHasValue { get; set; }
        bool BidSaturatedColorHasValue { get; set; }
        bool AskSaturatedColorHasValue { get; set; }
        bool BidPaleColorHasValue { get; set; }
        bool AskPaleColorHasValue { get; set; }
        bool DefaultColorHasValue { get; set; }
        bool ColorSchemeHasValue { get; set; }
        bool HeatMapThresHoldHasValue { get; set; }
        bool SizeUnitsHasValue { get; set; }
        bool ShowFractionalLotsHasValue { get; set; }
        bool ShowLotPriceHasValue { get; set; }
        bool FontHasValue { get; set; }
        IDataGridSettingsBackend GridSettings { get; set; }
        bool ShowOrdersHasValue { get; set; }
        bool FontColorHasValue { get; set; }
        /// <summary>
        /// AllowedMMs holds Level2MmSelectableItem entries, and the frontend exposes the same
        /// entries as a get-only ISettingsBindingList.
        /// </summary>
        List<Level2MmSelectableItem> AllowedMMs { get; set; }
        bool AllowedMMsHasValue { get; set; }
    }
}
