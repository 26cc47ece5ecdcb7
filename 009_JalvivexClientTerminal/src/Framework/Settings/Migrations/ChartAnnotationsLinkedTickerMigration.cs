/*
 * Only the attribute matters: its ChartAnnotationsLinkedTicker value picks the embedded XSLT
 * resource the base class runs.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Migrations.Framework;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.ChartAnnotationsLinkedTicker)]
    public class ChartAnnotationsLinkedTickerMigration : XsltMigrationBase
    {
    }
}
