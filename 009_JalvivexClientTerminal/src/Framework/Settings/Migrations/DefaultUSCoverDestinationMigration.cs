/*
 * The DefaultUSCoverDestination stylesheet resource, run by XsltMigrationBase, holds all this
 * migration's logic.
 */
namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.DefaultUSCoverDestination)]
    public class DefaultUSCoverDestinationMigration : XsltMigrationBase
    {
    }
}
