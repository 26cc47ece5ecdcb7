/*
 * Connects a linker control view to a link manager. The constructor attaches the view's view model
 * to the manager, settings go straight to that view model, and destroying the view disposes the
 * view.
 */
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.CustomControl.LinkerControl
{
    public class LinkerControlPresenter : IDisposablePresenter
    {
        private readonly ILinkerControlView view;

        public LinkerControlPresenter(ILinkerControlView linkerControlView, ILinkManager linkManager)
        {
            this.view = linkerControlView;

            view.ViewModel.Attach(linkManager);
        }

        public void ApplySettings(ISettings settings)
        {
            view.ViewModel.ApplySettings(settings);
        }

        public void HandleViewDestroyed()
        {
            // The presenter holds no resources of its own, so disposing the view is all the
            // cleanup it does.
            view.Dispose();
        }
    }
}
