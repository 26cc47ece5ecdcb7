/*
 * Handles the managed windows as a group. It covers snap grid steps, minimizing, restoring and
 * bringing up every window, window order, the main window, restart offers and application exit.
 * Events report main window changes, application close, order resets, and windows moved to the
 * top, added or removed. Crash presenters are registered and unregistered separately from the
 * window list.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.MainForm;
using Jalvivex.Common.Utils;
using System.Collections.ObjectModel;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views
{
    public interface ICloseMinimizeManager
    {
        /// <summary>
        /// Horizontal and vertical snap steps are separate pixel values, so the grid can differ by
        /// axis.
        /// </summary>
        int SnapGridHorizontalStepPixels { get; }
        int SnapGridVerticalStepPixels { get; }

        /// <summary>
        /// Settable switches, so minimize-all and bring-up-on-activation behavior can change at run
        /// time.
        /// </summary>
        bool MinimizeAllWindows { get; set; }
        bool BringUpAllWindowsOnActivation { get; set; }

        bool ParentServiceEnabled { get; set; }

        MainFormPresenter MainWindow { get; set; }

        /// <summary>
        /// Read-only collection, so callers cannot add or remove windows through this property.
        /// </summary>
        ReadOnlyCollection<IManagedPresenter> WindowList { get; }

        /// <summary>
        /// Returns open windows of presenter type T.
        /// </summary>
        IEnumerable<T> GetOpenWindows<T>() where T : IManagedPresenter;

        void BringUpAll();
        void MinimizeAll();
        void RestoreAll();
        /// <summary>
        /// Takes the new order as a whole array of presenters rather than moving one window.
        /// </summary>
        void ReorderWindows(IManagedPresenter[] newOrder);
        void OfferRestart(string title, string description);
        /// <summary>
        /// dontAskOnExit defaults to false, so a call without it leaves the asking to the method's
        /// normal path.
        /// </summary>
        void ExitApplication(bool dontAskOnExit = false);

        event EventHandler<WindowChangedEventArgs> MainWindowChanged;
        event EventHandler ApplicationClosed;
        event EventHandler<WindowOrderResetEventArgs> WindowOrderReset;
        event EventHandler<WindowChangedEventArgs> WindowMovedToTop;
        event EventHandler<WindowChangedEventArgs> WindowRemoved;
        event EventHandler<WindowChangedEventArgs> WindowAdded;

        /// <summary>
        /// Registration and unregistration of crash presenters come as a matching pair.
        /// </summary>
        void RegisterCrashPresenter(IManagedPresenter presenter);
        void UnRegisterCrashPresenter(IManagedPresenter presenter);
    }
}
