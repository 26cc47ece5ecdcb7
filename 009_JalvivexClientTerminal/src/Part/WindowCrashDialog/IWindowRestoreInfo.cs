/*
 * Carries what is kept about a window to restore it: its presenter type, named presenter
 * parameters and window settings.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientTerminal.Part.WindowCrashDialog
{
    public interface IWindowRestoreInfo
    {
        Type PresenterType { get; }
        Dictionary<string, object> PresenterParameters { get; }
        ISettings WindowSettings { get; }
    }
}
