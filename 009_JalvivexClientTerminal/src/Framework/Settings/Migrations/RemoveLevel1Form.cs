/*
 * Declares the RemoveLevel1Form version; the inherited Up applies the matching embedded XSLT.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Migrations;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.RemoveLevel1Form)]
    public class RemoveLevel1Form : XsltMigrationBase
    {
    }
}
