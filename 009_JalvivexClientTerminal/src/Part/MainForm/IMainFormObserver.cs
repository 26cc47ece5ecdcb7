/*
 * Calls the main form view makes on its owner: about box, minimize, restore and bring-to-front,
 * InvokeIfRequired for running an action, Close, the DontAskOnExit flag and the support web page.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.MainForm
{
    public interface IMainFormObserver
    {
        void ShowAboutBox();
        void OnMinimizeAll();
        void OnRestoreAll();
        void OnBringToFront();
        void InvokeIfRequired(Action action);
        void Close();
        bool DontAskOnExit { get; set; }
        void NavigateToSupportWebPage();
    }
}
