/*
 * Holds two section names, each resolved once through Strings.T when the class is initialized.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Settings
{
    public static class SettingsSectionNames
    {
        public static readonly String PlatformSectionName = Strings.T("Platform");        
        public static readonly String WindowsSectionName = Strings.T("Windows");
    }
}
