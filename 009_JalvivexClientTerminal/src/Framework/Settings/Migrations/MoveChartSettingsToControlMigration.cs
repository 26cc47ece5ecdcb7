/*
 * The MoveChartSettingsToControl embedded stylesheet does the work; this class only binds it to
 * that version.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Migrations;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.MoveChartSettingsToControl)]
    public class MoveChartSettingsToControlMigration : XsltMigrationBase
    {
    }
}
