/*
 * The stylesheet resource is named from the enum member RenameIndicatorTrasformTypo, exactly as
 * the enum spells it.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Migrations;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.RenameIndicatorTrasformTypo)]
    public class RenameIndicatorTrasformTypoMigration : XsltMigrationBase
    {
    }
}
