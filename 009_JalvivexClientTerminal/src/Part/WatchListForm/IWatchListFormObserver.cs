/*
 * Callbacks the watch list window's view makes to its observer: one when the view has loaded, and
 * one named ActivateView for activating it.
 */
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.ClientTerminal.Part.TickerPanel;
using Jalvivex.ClientTerminal.Part.WatchListControl;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Utils.Extensions;

namespace Jalvivex.ClientTerminal.Part.WatchListForm
{
    public interface IWatchListFormObserver
    {
        void HandleLoaded();
        void ActivateView();
    }
}
