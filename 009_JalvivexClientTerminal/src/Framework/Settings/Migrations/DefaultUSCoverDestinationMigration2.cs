/*
 * Runs the DefaultUSCoverDestination2 embedded stylesheet through the inherited XsltMigrationBase
 * pipeline; nothing is overridden.
 */
namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.DefaultUSCoverDestination2)]
    public class DefaultUSCoverDestinationMigration2 : XsltMigrationBase
    {

    }
}
