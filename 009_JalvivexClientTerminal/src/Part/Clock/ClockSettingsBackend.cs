/*
 * Stores the raw clock time zone. CurrentTypeHasValue tells an explicitly stored zone apart from
 * the enum default, and ClockSettings reads it to decide whether to fall back to its parent.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Common.Time;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.Clock
{
    [FrontendSettingsType(typeof (ClockSettings))]
    public class ClockSettingsBackend : WindowPresenterSettingsBackend, IClockSettingsBackend, IClockSettings,
        ISettingsBackend, ISavable
    {
        protected ExchangeTime currentType;

        public ExchangeTime CurrentType { get { return currentType; } set { currentType = value; }} 
        public bool CurrentTypeHasValue { get; set; }
    }
}
