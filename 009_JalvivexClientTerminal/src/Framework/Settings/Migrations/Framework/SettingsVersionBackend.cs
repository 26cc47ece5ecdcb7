/*
 * Backend storage for the version value and a flag recording whether it was set; the value
 * defaults to 1 and the flag to false.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations.Framework
{
    [FrontendSettingsType(typeof(SettingsVersion))]
    public class SettingsVersionBackend : AbstractSettingsBackend, ISettingsVersionBackend
    {
        protected long currentVersion = 1;

        public long CurrentVersion
        {
            get { return currentVersion; }
            set { currentVersion = value; }
        }

        public bool CurrentVersionHasValue { get; set; }
    }
}
