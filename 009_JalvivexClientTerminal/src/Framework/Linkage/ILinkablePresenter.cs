/*
 * Presenter that accepts a parent link data service and raises LinkChanged with window link change
 * arguments.
 */
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using System;

namespace Jalvivex.ClientTerminal.Framework.Linkage
{
    public interface ILinkablePresenter
    {
        void SetLinkDataService(IParentLinkDataService parent);
        event EventHandler<WindowLinkChangedEventArgs> LinkChanged;
    }
}
