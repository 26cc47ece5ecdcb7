/*
 * The UsDefaultDestination stylesheet resource carries this migration's logic, and the base class
 * applies it.
 */
namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.UsDefaultDestination)]
    public class UsDefaultDestinationMigration : XsltMigrationBase
    {
    }
}
