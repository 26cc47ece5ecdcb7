/*
 * Adds no code; the inherited Up runs the embedded stylesheet for AddVersionItem.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Migrations;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.AddVersionItem)]
    public class AddVersionItemMigration : XsltMigrationBase
    {
    }
}
