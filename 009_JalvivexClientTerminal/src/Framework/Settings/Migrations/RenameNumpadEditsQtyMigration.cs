/*
 * Applies the RenameNumpadEditsQty embedded stylesheet via XsltMigrationBase; there is no code
 * here.
 */
namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations
{
    [JalvivexSettingsMigration(SettingsMigrations.RenameNumpadEditsQty)]
    public class RenameNumpadEditsQtyMigration : XsltMigrationBase
    {

    }
}
