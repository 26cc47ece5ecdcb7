/*
 * Window presenter managed by the window manager. It is compared and reconfigured through a
 * parameter dictionary, and raises PresenterDisposing. Two flags control how single and double
 * clicks are resent. It also reports whether destruction of its view has begun.
 */
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Settings;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientTerminal.Framework.Manager
{
    public interface IManagedPresenter : IWindowPresenter, IDynamicCaptionWindow, IViewMovableWithMouse
    {
        /// <summary>
        /// IsSame and ApplyParameters take the same dictionary shape that the Parameters property
        /// exposes.
        /// </summary>
        bool IsSame(Dictionary<string, object> parameters);
        bool ApplyParameters(Dictionary<string, object> parameters);

        Dictionary<string, object> Parameters { get; }

        event Action<object> PresenterDisposing;

        object[] Additional { get; }

        bool AlwaysSendLastSingleButtonClicks { get; set; }

        bool ResendUnhandledDoubleClicksAsSingle { get; set; }

        bool IsViewDestroyStarted { get; }
    }
}
