/*
 * Empty class whose SciChartVersionUpdate attribute value names the embedded XSLT that the base
 * class applies.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Migrations;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.SciChartVersionUpdate)]
    public class SciChartVersionUpdateMigration : XsltMigrationBase
    {
    }
}
