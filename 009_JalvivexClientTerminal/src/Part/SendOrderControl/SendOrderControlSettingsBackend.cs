/*
 * Serializable backend for the send-order control's settings, linked by the attribute to
 * SendOrderControlSettings. Each option is a protected field with a plain get/set property, paired
 * with a separate HasValue auto-property. Setting an option does not touch its flag, so callers
 * must set the flag themselves. Unset fields take language defaults, except the UTEX shares flag,
 * which starts true, and the US default destination, which starts as "SMARTTV".
 */
using System.Xml.Serialization;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Config.Enums;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.SendOrderControl
{
    [FrontendSettingsType(typeof(SendOrderControlSettings))]
    public class SendOrderControlSettingsBackend : AbstractSettingsBackend, ISendOrderControlSettingsBackend
    {
        protected SendOrderControlHeaderDisplayType headerDisplayType;

        protected bool usShowSharesQuantityFields;

        /// <summary>
        /// Starts true, while the US counterpart above starts false.
        /// </summary>
        protected bool utexShowSharesQuantityFields = true;

        protected int numPudMultiplier;

        /// <summary>
        /// Default returned until a stored value replaces it.
        /// </summary>
        protected string usDefaultDestination = "SMARTTV";

        protected bool showLotPrice;

        public SendOrderControlHeaderDisplayType HeaderDisplayType
        {
            get
            {
                return headerDisplayType;
            }
            set
            {
                headerDisplayType = value;
            }
        }

        /// <summary>
        /// Independent of the HeaderDisplayType setter. It records whether a value was supplied,
        /// not what that value is.
        /// </summary>
        public bool HeaderDisplayTypeHasValue { get; set; }

        public bool UsShowSharesQuantityFields
        {
            get
            {
                return usShowSharesQuantityFields;
            }
            set
            {
                usShowSharesQuantityFields = value;
            }
        }

        public bool UsShowSharesQuantityFieldsHasValue { get; set; }

        public bool UtexShowSharesQuantityFields
        {
            get
            {
                return utexShowSharesQuantityFields;
            }
            set
            {
                utexShowSharesQuantityFields = value;
            }
        }

        public bool UtexShowSharesQuantityFieldsHasValue { get; set; }

        public int NumPudMultiplier
        {
            get
            {
                return numPudMultiplier;
            }
            set
            {
                numPudMultiplier = value;
            }
        }

        /// <summary>
        /// Kept apart from NumPudMultiplier, so a stored 0 and an absent value can be told apart.
        /// </summary>
        public bool NumPudMultiplierHasValue { get; set; }

        public string UsDefaultDestination
        {
            get
            {
                return usDefaultDestination;
            }
            set
            {
                usDefaultDestination = value;
            }
        }

        public bool UsDefaultDestinationHasValue { get; set; }

        public bool ShowLotPrice
        {
            get
            {
                return showLotPrice;
            }
            set
            {
                showLotPrice = value;
            }
        }

        public bool ShowLotPriceHasValue { get; set; }
    }
}
