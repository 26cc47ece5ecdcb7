/*
 * Backend view of the order grid settings. Each of the fourteen color and font values in the base
 * interface has a bool HasValue twin with the same name stem. Keep that pairing when adding a
 * value.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.OrderTableControl
{
    public interface IOrdersControlSettingsBackend : IOrdersControlSettings, ISettingsBackend
    {
        bool BuySideColorHasValue { get; set; }
        bool ShortSideColorHasValue { get; set; }
        bool SellSideColorHasValue { get; set; }
        bool AcceptedOrderColorHasValue { get; set; }
        bool RejectedOrderColorHasValue { get; set; }
        bool CanneledOrderColorHasValue { get; set; }
        bool CanneledPartOrderColorHasValue { get; set; }
        bool FilledOrderColorHasValue { get; set; }
        bool PartiallyFilledOrderColorHasValue { get; set; }
        bool TriggeredOrderColorHasValue { get; set; }
        bool DefaultColorHasValue { get; set; }
        bool BackgroundColorHasValue { get; set; }
        bool SelectionColorHasValue { get; set; }
        bool FontHasValue { get; set; }

        /// <summary>
        /// This is not part of the base interface, so it has no HasValue flag; it holds grid layout
        /// in backend form.
        /// </summary>
        IDataGridSettingsBackend GridSettings { get; set; }
    }
}
