using Jalvivex.ClientTerminal.Framework.Settings.Migrations;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    /// <summary>
    /// The embedded RenameJalvivexTerminal.xslt stylesheet performs this step without any code
    /// changes.
    /// </summary>
    [JalvivexSettingsMigration(SettingsMigrations.RenameJalvivexTerminal)]
    public class RenameJalvivexTerminalMigration : XsltMigrationBase
    {
    }
}
