/*
 * Stores the raw cover panel settings values, each paired with a HasValue flag. The frontend
 * CoverPositionsPanelSettings reads that flag to decide whether to use the stored value or defer
 * to its parent. The values start at true or the fixed destination string, but the flags start
 * false, so a fresh backend defers every value.
 */
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.CoverPositionsPanel
{
    /// <summary>
    /// The attribute names the frontend class that wraps this backend.
    /// </summary>
    [FrontendSettingsType(typeof(CoverPositionsPanelSettings))]
    public class CoverPositionsPanelSettingsBackend : AbstractSettingsBackend, ICoverPositionsPanelSettingsBackend
    {
        protected bool isCoverAllButtonVisible = true;
        protected bool isCoverSelectedButtonVisible = true;
        protected bool isCoverLongsButtonVisible = true;
        protected bool isCoverShortsButtonVisible = true;

        protected string defaultUSCoverDestination = "SMARTTV";
        protected string defaultUSUSDTCoverDestination = "SMARTTV";

        #region Implementation of ICoverPositionsPanelSettings

        public bool IsCoverAllButtonVisible
        {
            get { return isCoverAllButtonVisible; }
            set { isCoverAllButtonVisible = value; }
        }

        /// <summary>
        /// Kept separate from the value, so an explicitly stored value equal to the default still
        /// counts as set; the frontend setters turn these flags on.
        /// </summary>
        public bool IsCoverAllButtonVisibleHasValue { get; set; }

        public bool IsCoverSelectedButtonVisible
        {
            get { return isCoverSelectedButtonVisible; }
            set { isCoverSelectedButtonVisible = value; }
        }

        public bool IsCoverSelectedButtonVisibleHasValue { get; set; }
        public bool IsCoverLongsButtonVisible
        {
            get { return isCoverLongsButtonVisible; }
            set { isCoverLongsButtonVisible = value; }
        }

        public bool IsCoverLongsButtonVisibleHasValue { get; set; }

        public bool IsCoverShortsButtonVisible
        {
            get { return isCoverShortsButtonVisible; }
            set { isCoverShortsButtonVisible = value; }
        }

        public bool IsCoverShortsButtonVisibleHasValue { get; set; }

        #endregion

        #region Implementation of ICoverPositionsPanelSettingsBackend

        public string DefaultUSCoverDestination
        {
            get { return defaultUSCoverDestination; }
            set { defaultUSCoverDestination = value; }
        }

        public bool DefaultUSCoverDestinationHasValue { get; set; }

        public string DefaultUSUSDTCoverDestination
        {
            get { return defaultUSUSDTCoverDestination; }
            set { defaultUSUSDTCoverDestination = value; }
        }
        
        public bool DefaultUSUSDTCoverDestinationHasValue { get; set; }
        #endregion
    }
}
