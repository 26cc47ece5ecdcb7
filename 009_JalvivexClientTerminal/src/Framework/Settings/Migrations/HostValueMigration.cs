/*
 * Empty migration; XsltMigrationBase runs the HostValue embedded stylesheet over the settings.
 */
namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.HostValue)]
    public class HostValueMigration : XsltMigrationBase
    {
    }
}
