/*
 * Plain storage for the language settings that the frontend named in the FrontendSettingsType
 * attribute reads and writes.
 */
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Framework.Languages
{
    [FrontendSettingsType(typeof(LanguageSelectorSettings))]
    public class LanguageSelectorSettingsBackend : AbstractSettingsBackend, ILanguageSelectorSettingsBackend
    {
        protected bool languageSelected;
        public bool LanguageSelected
        {
            get
            {
                return this.languageSelected;
            }
            set
            {
                this.languageSelected = value;
            }
        }

        /// <summary>
        /// The frontend sets this flag on write; the backend never changes it. A value assigned
        /// directly here stays treated as unset.
        /// </summary>
        public bool LanguageSelectedHasValue
        {
            get;
            set;
        }

        protected Language language;
        public Language Language
        {
            get
            {
                return this.language;
            }
            set
            {
                this.language = value;
            }
        }

        public bool LanguageHasValue
        {
            get;
            set;
        }
    }
}
