/*
 * Binds version SciChartRenderHqUpdate to its embedded stylesheet; XsltMigrationBase does the
 * load, compile and transform.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Migrations;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.SciChartRenderHqUpdate)]
    public class SciChartRenderHqUpdateMigration : XsltMigrationBase
    {
    }
}
