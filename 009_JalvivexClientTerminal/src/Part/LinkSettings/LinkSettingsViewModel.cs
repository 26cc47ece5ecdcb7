/*
 * Backs a link that opens the settings window with a chosen category and item preselected. The
 * selection lives on a private command object, and the view model's SelectedPersistId and
 * SelectedCategoryId properties read and write straight through to it. When executed, the command
 * asks the window manager for the settings window, passing the selection in a parameter
 * dictionary, and then activates that window. Create builds the instance through a proxy creator
 * with dependency resolution, which supplies the window manager. Dispose releases the
 * context-resolution handle that the constructor set up.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.Settings.Window;

namespace Jalvivex.ClientTerminal.Part.LinkSettings
{
    public class LinkSettingsViewModel : IDisposable, ILinkSettingsViewModelBg, ILinkSettingsViewModelUi
    {
        #region Service Stuff

        readonly ILinkSettingsViewModelUi uiResolver;
        readonly ILinkSettingsViewModelBg backgroundResolver;
        readonly IDisposable contextResolverHandle;
        /// <summary>
        /// Single holder of the selection state, so Execute always reads whatever values were last
        /// assigned through the view model's properties.
        /// </summary>
        readonly ShowSettingsCommand showSettingsWindowCommand;

        public static LinkSettingsViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreatorWithDependencyResolution.Instance
                .Create<LinkSettingsViewModel, ILinkSettingsViewModelUi, ILinkSettingsViewModelBg>(
                    uiDispatcher);
        }

        #endregion

        private class ShowSettingsCommand : ICommand
        {
            private readonly IWindowManager windowManager;

            public ShowSettingsCommand(IWindowManager windowManager)
            {
                this.windowManager = windowManager;
            }
            /// <summary>
            /// The two ids are copied into the parameter dictionary on every Execute, not when they
            /// are set.
            /// </summary>
            public string SelectedPersistId { get; set; }
            public string SelectedCategoryId { get; set; }

            public void Execute(object parameter)
            {

                // The pattern match fails both when Get returns null and when it returns some
                // other type, and both cases throw below.
                if (!(windowManager.Get(typeof(SettingsWindowPresenter),
                                        new Dictionary<string, object>
                                        {
                                            {"FocusOnActivateOnce", null},
                                            {"SelectedGroupCategoryId",SelectedCategoryId },
                                            { "SelectedItemPersistId", SelectedPersistId }
                                        }) is SettingsWindowPresenter window))
                {
                    throw new InvalidOperationException("Can't create settings window");
                }

                window.ActivateView();
            }

            /// <summary>
            /// Always true whatever the parameter, so the button never disables itself.
            /// </summary>
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;
        }

        public LinkSettingsViewModel(IDispatcherProvider uiDispatcher, IWindowManager windowManager)
        {
            // Fills uiResolver and backgroundResolver and returns a handle that Dispose releases.
            contextResolverHandle =
                ContextResolutionUtil.SetupContextResolution(uiDispatcher, this, out uiResolver, out backgroundResolver);

            showSettingsWindowCommand = new ShowSettingsCommand(windowManager);
        }

        public void Dispose()
        {
            contextResolverHandle.Dispose();
        }

        public ICommand ShowSettingsWindowCommand
        {
            get { return showSettingsWindowCommand; }
        }

        public string SelectedPersistId
        {
            get { return showSettingsWindowCommand.SelectedPersistId; }
            set { showSettingsWindowCommand.SelectedPersistId = value; }
        }

        public string SelectedCategoryId
        {
            get { return showSettingsWindowCommand.SelectedCategoryId; }
            set { showSettingsWindowCommand.SelectedCategoryId = value; }
        }
    }
}
