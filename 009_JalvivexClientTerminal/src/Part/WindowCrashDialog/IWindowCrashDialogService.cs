/*
 * Shows a crash dialog for a window, passing in the exception involved.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.WindowCrashDialog
{
    public interface IWindowCrashDialogService
    {
        void ShowWindowCrashDialog(Exception exception);
    }
}
