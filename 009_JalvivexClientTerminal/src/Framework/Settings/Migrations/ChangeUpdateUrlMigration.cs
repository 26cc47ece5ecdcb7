/*
 * Empty body, so the base class transforms settings with the ChangeUpdateUrl stylesheet resource.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Migrations;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.ChangeUpdateUrl)]
    public class ChangeUpdateUrlMigration : XsltMigrationBase
    {
    }
}
