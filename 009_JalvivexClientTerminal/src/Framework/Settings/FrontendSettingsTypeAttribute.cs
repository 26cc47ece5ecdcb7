/*
 * Marks a settings backend class with the ISettings frontend type it pairs with; the constructor
 * rejects types not assignable to ISettings, and SettingsWrapper and AbstractSettingsBackend.Apply
 * read it to create and check frontends.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Settings
{
    public class FrontendSettingsTypeAttribute : Attribute
    {
        private readonly Type frontendType;
        public Type FrontendType
        {
            get { return frontendType; }
        }

        public FrontendSettingsTypeAttribute(Type frontendType)
        {
            if (typeof(ISettings).IsAssignableFrom(frontendType) == false)
                throw new InvalidOperationException("FrontendSettingsType should implement ISettings interface!");
            this.frontendType = frontendType;
        }
    }
}
