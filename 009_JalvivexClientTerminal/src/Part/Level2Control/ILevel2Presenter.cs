/*
 * Disposable level 2 presenter that raises PriceLevelClicked and can re-center the dynamic view.
 */
using System;

using Jalvivex.ClientTerminal.Framework.Manager;

namespace Jalvivex.ClientTerminal.Part.Level2Control
{
    public interface ILevel2Presenter : IDisposablePresenter
    {
        event EventHandler<PriceLevelClickedEventArgs> PriceLevelClicked;
        void CenterDynamicView();
    }
}
