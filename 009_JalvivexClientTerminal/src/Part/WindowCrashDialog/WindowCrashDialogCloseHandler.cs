/*
 * Callback for closing the crash dialog, passing the dialog presenter and a restoreWindow flag.
 */
namespace Jalvivex.ClientTerminal.Part.WindowCrashDialog
{
    public delegate void WindowCrashDialogCloseHandler(WindowCrashDialogPresenter sender, bool restoreWindow);
}
