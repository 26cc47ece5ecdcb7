/*
 * No overrides: the base class loads and applies the RemoveProfitAndLossForm stylesheet resource.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Migrations;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.RemoveProfitAndLossForm)]
    public class RemoveProfitAndLossForm : XsltMigrationBase
    {
    }
}
