/*
 * Internal, code-free migration whose FixLinkGroup version names the stylesheet the base class
 * applies.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Migrations;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.FixLinkGroup)]
    internal class FixLinkGroupMigration : XsltMigrationBase
    {
    }
}
