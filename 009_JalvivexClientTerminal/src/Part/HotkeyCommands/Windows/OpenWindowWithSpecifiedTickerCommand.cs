/*
 * Defines the parameter object and the generic base for hotkey commands that bring up a window of
 * type TWindowType for a set ticker. The parameters hold only Ticker and raise a change
 * notification on each set. Attributes link them to an editor and to
 * OpenWindowCommandParametersDisplay. Execute asks the window manager for the window with a
 * "Ticker" entry and activates whatever it gets back. GetDescription includes the ticker only when
 * one is set.
 */
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using System.Collections.Generic;
using System.Reactive.Linq;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Windows
{
    [ParametersEditorInterface(typeof(OpenWindowParametersEditor), "Parameters")]
    [ParametersDisplayType(typeof(OpenWindowCommandParametersDisplay))]
    public class OpenWindowWithSpecifiedTickerCommandParameters
        : SettingsBindingListMemberBase, IOpenWindowWithSpecifiedTickerCommandParameters
    {
        protected string ticker;
        public virtual string Ticker
        {
            get { return ticker; }
            set
            {
                ticker = value;
                // Raises the notification even when the value is unchanged, since no equality
                // check comes before it.
                NotifyPropertyChanged(() => Ticker);
            }
        }
    }

    public abstract class OpenWindowWithSpecifiedTickerCommand<TWindowType>
        : CommandWithParametersBase<OpenWindowWithSpecifiedTickerCommandParameters>
        where TWindowType : class, IManagedPresenter
    {
        private readonly IWindowManager windowManager;
        private readonly string windowType;

        public OpenWindowWithSpecifiedTickerCommand(IWindowManager windowManager, string windowType,
            string commandId, ICommandCategoryInfo categoryInfo)
            : base(commandId, categoryInfo)
        {
            this.windowManager = windowManager;
            this.windowType = windowType;
        }
      
        protected override string GetDescription(OpenWindowWithSpecifiedTickerCommandParameters parameters)
        {
            // Example: windowType "level 2" with Ticker "ABC" gives "Open window `level 2` with
            // ticker ABC". Null parameters or an empty ticker drop the ticker part.
            if (parameters != null && !string.IsNullOrEmpty(parameters.Ticker))
            {
                return Strings.T("Open window `{0}` with ticker {1}", windowType, parameters.Ticker);
            }
            return Strings.T("Open window `{0}`", windowType);
        }

        protected override bool Execute(
            OpenWindowWithSpecifiedTickerCommandParameters parameters, IEventContext context)
        {
            // The ticker reaches the window manager as a "Ticker" entry in the dictionary, and a
            // null or empty value is passed unchanged.
            TWindowType chartForm = windowManager.Get<TWindowType>(new Dictionary<string, object>()
            {
                {"Ticker", parameters.Ticker}
            });
            
            // A null result from the window manager counts as failure; otherwise ActivateView
            // brings the window forward.
            if (chartForm == null)
            {
                return false;
            }
            chartForm.ActivateView();
            return true;
        }
    }
}
