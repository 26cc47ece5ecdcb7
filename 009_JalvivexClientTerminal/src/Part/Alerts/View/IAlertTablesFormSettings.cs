/*
 * Stores which tab the alert tables form opens, chosen from an enum of Active and History.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.Alerts.View
{
    public interface IAlertTablesFormSettings
    {
        AlertTablesTab OpenTab { get; set; }
    }
    public enum AlertTablesTab
    {
        [UniversalDisplayName("Active")]
        Active,
        [UniversalDisplayName("History")]
        History
    }
}
