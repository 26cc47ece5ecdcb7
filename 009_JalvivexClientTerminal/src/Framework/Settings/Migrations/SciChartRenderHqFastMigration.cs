/*
 * Runs the SciChartRenderHqFast stylesheet resource through the inherited transform pipeline.
 */
namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.SciChartRenderHqFast)]
    public class SciChartRenderHqFastMigration : XsltMigrationBase
    {
    }
}
