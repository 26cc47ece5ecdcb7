/*
 * Tray-menu view model with four commands that forward to a close/minimize manager: restore all
 * windows, minimize all, activate the main window, and exit. Callers build instances through
 * Create, which uses a context-checking proxy creator with dependency resolution, so the caller
 * supplies only the dispatcher and the resolver supplies the manager. The constructor sets up UI
 * and background context resolution, and Dispose releases that handle. Every command is enabled
 * only while the manager has a main window.
 */
using System;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;

namespace Jalvivex.ClientTerminal.Part.NotifyIcon
{
    public class NotifyIconViewModel : IDisposable, INotifyIconViewModelUi, INotifyIconViewModelBg
    {
        private readonly ICloseMinimizeManager closeMinimizeManager;

        private readonly INotifyIconViewModelUi uiResolver;

        private readonly INotifyIconViewModelBg backgroundResolver;

        private readonly IDisposable contextResolverHandle;

        public NotifyIconViewModel(IDispatcherProvider uiDispatcher, ICloseMinimizeManager closeMinimizeManager)
        {
            this.contextResolverHandle = ContextResolutionUtil.SetupContextResolution(uiDispatcher, this, out this.uiResolver, out this.backgroundResolver);
            this.closeMinimizeManager = closeMinimizeManager;
            ShowAllWindowsCommand = new DelegateCommand
            {
                CanExecuteFunc = () => closeMinimizeManager.MainWindow != null,
                CommandAction = () =>
                {
                    closeMinimizeManager.RestoreAll();
                }
            };
            HideAllWindowsCommand = new DelegateCommand
            {
                CanExecuteFunc = () => closeMinimizeManager.MainWindow != null,
                CommandAction = () =>
                {
                    closeMinimizeManager.MinimizeAll();
                }
            };
            ShowMainWindowCommand = new DelegateCommand
            {
                CanExecuteFunc = () => closeMinimizeManager.MainWindow != null,
                CommandAction = () => closeMinimizeManager.MainWindow.ActivateView()
            };
            ExitApplicationCommand = new DelegateCommand
            {
                CanExecuteFunc = () => closeMinimizeManager.MainWindow != null,
                CommandAction = () => closeMinimizeManager.ExitApplication(false)
            };
        }

        public static NotifyIconViewModel Create(IDispatcherProvider uiDispatcher)
        {
            // Only the dispatcher is passed here; the constructor's close/minimize manager comes
            // from the creator's dependency resolution.
            return ContextCheckingProxyCreatorWithDependencyResolution.Instance.Create<NotifyIconViewModel, INotifyIconViewModelUi, INotifyIconViewModelBg>(uiDispatcher);
        }

        /// <summary>
        /// Releases only the context-resolution handle; the commands keep the manager through their
        /// lambdas.
        /// </summary>
        public void Dispose()
        {
            contextResolverHandle.Dispose();
        }

        #region Commands

        public ICommand ShowAllWindowsCommand { get; private set; }

        public ICommand HideAllWindowsCommand { get; private set; }

        public ICommand ShowMainWindowCommand { get; private set; }

        public ICommand ExitApplicationCommand { get; private set; }

        #endregion
    }
}
