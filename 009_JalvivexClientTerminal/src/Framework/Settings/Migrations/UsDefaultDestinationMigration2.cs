/*
 * Applies the UsDefaultDestination2 embedded XSLT; inherits everything from XsltMigrationBase.
 */
namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.UsDefaultDestination2)]
    public class UsDefaultDestinationMigration2 : XsltMigrationBase
    {

    }
}
