/*
 * Creates the WindowMenuModel from the injected services and hands it to the view; when the view
 * is destroyed, HandleViewDestroyed disposes the model, which detaches it from the window
 * manager's PresenterCreated event.
 */
using Jalvivex.ClientTerminal.Framework.Layout;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.MainForm;

namespace Jalvivex.ClientTerminal.Part.WindowMenu
{
    public class WindowMenuPresenter : IDisposablePresenter
    {
        private readonly WindowMenuModel model;

        public WindowMenuPresenter(IWindowManagerEx windowManager, IWindowMenuView view, 
            IMainFormObserver observer, ILayoutManager layoutManager, ICloseMinimizeManager closeMinimizeManager)
        {
            model = new WindowMenuModel(windowManager,
                observer, layoutManager, closeMinimizeManager);
            view.Attach(model);
        }

        public void HandleViewDestroyed()
        {
            model.Dispose();
        }
    }
}
