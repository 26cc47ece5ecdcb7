/*
 * Code-free migration; XsltMigrationBase applies the embedded stylesheet named after
 * SettingsMigrations.AddClearingFilter.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Migrations;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.AddClearingFilter)]
    public class AddClearingFilterMigration : XsltMigrationBase
    {

    }
}
