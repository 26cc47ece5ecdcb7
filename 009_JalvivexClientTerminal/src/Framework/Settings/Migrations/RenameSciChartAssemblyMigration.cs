/*
 * Code-free; the version RenameSciChartAssembly decides which embedded XSLT the inherited
 * transform compiles and runs.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Migrations;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.RenameSciChartAssembly)]
    public class RenameSciChartAssemblyMigration : XsltMigrationBase
    {
    }
}
