/*
 * One setting: whether chart order entry shows a confirmation window.
 */
namespace Jalvivex.ClientTerminal.Part.ChartOrderEntryControl
{
    public interface IChartOrderEntrySettings
    {
        bool ShowConfirmationWindow { get; set; }
    }
}
