/*
 * Stores the raw confirmation-window flag and a marker of whether it was set explicitly.
 * ChartOrderEntrySettings is declared as its frontend.
 */
namespace Jalvivex.ClientTerminal.Part.ChartOrderEntryControl
{
    using Jalvivex.ClientTerminal.Framework.Linkage;
    using Jalvivex.ClientTerminal.Framework.Settings;
    
    using Jalvivex.Common.Utils;

    [FrontendSettingsType(typeof(ChartOrderEntrySettings))]
    public class ChartOrderEntrySettingsBackend : LinkableWindowPresenterSettingsBackend, IChartOrderEntrySettingsBackend
    {
        public bool ShowConfirmationWindow
        {
            get { return showConfirmationWindow; }
            set { showConfirmationWindow = value; }
        }

        /// <summary>
        /// Stays false until the frontend setter runs, so the default of true in the field below is
        /// read only as a fallback by nothing here.
        /// </summary>
        public bool ShowConfirmationWindowHasValue { get; set; }

        protected bool showConfirmationWindow = true;
    }
}
