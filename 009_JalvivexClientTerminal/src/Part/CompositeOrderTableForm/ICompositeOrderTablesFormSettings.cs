/*
 * Form settings shared by the backend and the frontend: the open tab, the filter text and whether
 * the filter shows.
 */
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.CompositeOrderTableForm
{
    public interface ICompositeOrderTablesFormSettings
    {
        CompositeOrdersType OpenTab { get; set; }
        string Filter { get; set; }
        bool ShowFilter { get; set; }
    }
}
