/*
 * Gives each newly created presenter the first window of the close/minimize manager's list as its
 * owner until that presenter is first shown. The PresenterCreated handler sets the owner handle
 * and hooks Shown, and the Shown handler clears the owner and unhooks itself. Nothing is done
 * while a layout is being restored, when the parent service is disabled, when the list is empty,
 * or for the first window itself.
 */
namespace Jalvivex.ClientTerminal.Framework.Manager.Views
{
    using System;
    using Jalvivex.ClientTerminal.Framework.Layout;

    /// <summary>
    /// Автоматически делает окна дочерними (TOP_LEVEL этого не делает).
    /// </summary>
    public class ParentWindowService : IDisposable
    {
        private readonly IWindowManager windowManager;
        private readonly ICloseMinimizeManager closeMinimizeManager;
        private readonly ILayoutManager layoutManager;

        public ParentWindowService(IWindowManager windowManager, ICloseMinimizeManager closeMinimizeManager, ILayoutManager layoutManager)
        {
            this.windowManager = windowManager;
            this.closeMinimizeManager = closeMinimizeManager;
            this.layoutManager = layoutManager;

            // The subscription lasts until Dispose removes it.
            windowManager.PresenterCreated += this.OnWindowManagerWindowCreated;
        }

        private void OnWindowManagerWindowCreated(IWindowManager sender, IManagedPresenter presenter)
        {
            if (this.layoutManager.RestoringLayout)
            {
                // при загрузке лейаута родителя быть не должно
                return;
            }

            if (!this.closeMinimizeManager.ParentServiceEnabled)
            {
                return;
            }

            if (this.closeMinimizeManager.WindowList.Count == 0)
            {
                return;
            }

            var parent = this.closeMinimizeManager.WindowList[0];

            // Without this check the first window would be made its own owner.
            if (parent == presenter)
            {
                return;
            }

            presenter.SetOwnerHandle(parent.CachedHandle);
            presenter.Shown += this.OnWindowShown;
        }

        private void OnWindowShown(object sender, EventArgs e)
        {
            var presenter = (IManagedPresenter)sender;

            // The owner is cleared and this handler removed after the first show, so later shows
            // run without an owner.
            presenter.SetOwnerHandle(IntPtr.Zero);
            presenter.Shown -= this.OnWindowShown;
        }

        public void Dispose()
        {
            this.windowManager.PresenterCreated -= this.OnWindowManagerWindowCreated;
        }
    }
}
