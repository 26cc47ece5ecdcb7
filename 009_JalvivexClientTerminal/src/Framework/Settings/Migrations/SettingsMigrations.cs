/*
 * Lists settings migrations in order as long values, the same type as the settings version
 * numbers. Only AddVersionItem is given a number, 1; each later member takes the previous value
 * plus one, so HostValue is 22. Inserting or reordering members would renumber every later one, so
 * new migrations belong at the end.
 */
using System.CodeDom;
using Jalvivex.ClientTerminal.Framework.Manager.Views.Sticky;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Settings.Migrations.Framework;
using Jalvivex.ClientTerminal.Framework.Settings.Utils;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations {
    public enum SettingsMigrations : long {
        AddVersionItem = 1,
        RenameIndicatorTrasformTypo,
        MoveChartSettingsToControl,
        RenameSciChartAssembly,
        AddClearingFilter,
        RemoveProfitAndLossForm,
        RemoveLevel1Form,
        RenameJalvivexTerminal,
        FixLinkGroup,
        RenameNumpadEditsQty,
        ChangeUpdateUrl,
        ChartAnnotationsLinkedTicker,
        SciChartVersionUpdate,
        SciChartRenderHqUpdate,
        WebRoot,
        SciChartRenderHqFast,
        AnnotationReferencesRemoved,
        DefaultUSCoverDestination,
        UsDefaultDestination,
        DefaultUSCoverDestination2,
        UsDefaultDestination2,
        HostValue
    }
}
