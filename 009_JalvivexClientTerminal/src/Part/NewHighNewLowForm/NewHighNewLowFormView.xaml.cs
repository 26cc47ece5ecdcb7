/*
 * Scanner window that exposes its new high and new low control and its linker, applies the window
 * part of its settings, and takes its title from the observer's caption. The Close and Activated
 * members of IWindowOperations are mapped explicitly onto the Window members.
 */
using System;
using Jalvivex.ClientTerminal.CustomControl.LinkerControl;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.NewHighNewLowControl;
using Jalvivex.ClientTerminal.Part.Settings.Common;

namespace Jalvivex.ClientTerminal.Part.NewHighNewLowForm
{
    /// <summary>
    /// Scanner window: the linker above the new high / new low tables.
    /// </summary>
    public partial class NewHighNewLowFormView : SettingsAwareWpfWindow, INewHighNewLowFormView
    {
        public NewHighNewLowFormView()
        {
            InitializeComponent();
        }

        public INewHighNewLowControlView GetNewHighNewLowControl() => NewHighNewLowControl;

        public ILinkerControlView GetLinkerControlView() => LinkerControlView;

        public void ApplySettings(NewHighNewLowFormSettings settings)
        {
            // Only WindowSettings are passed on to the base window; nothing else in the form
            // settings is applied here.
            base.ApplySettings(settings.WindowSettings);
        }

        public void Attach(INewHighNewLowFormObserver observer)
        {
            Title = observer.Caption;
        }

        void IWindowOperations.Close()
        {
            Close();
        }

        event EventHandler IWindowOperations.Activated
        {
            add => Activated += value;
            remove => Activated -= value;
        }
    }
}
