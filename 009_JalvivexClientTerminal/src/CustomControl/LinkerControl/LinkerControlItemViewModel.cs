/*
 * View model for one entry in the link-group menu. It shows a group's caption, colour and current
 * symbol, and turns a click into a Click event carrying the group's LinkId. The constructor builds
 * ClickCommand, which calls OnClick, and OnClick raises Click for subscribers.
 */
using System;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Castle.Core;
using SciChart.Charting.Common.Helpers;

namespace Jalvivex.ClientTerminal.CustomControl.LinkerControl
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class LinkerControlItemViewModel : AutoNotifyBaseClass
    {
        private string symbol;

        protected LinkerControlItemViewModel()
        {
            // The lambda reads LinkId when the click happens, so the event carries the LinkId the
            // item holds at that moment.
            ClickCommand = new ActionCommand(() => this.OnClick(new LinkerControlMenuClickEventArgs(LinkId)));
            RaisePropertyChanged(() => ClickCommand);
        }

        /// <summary>
        /// A null LinkId marks the unlinked entry, which is captioned "No Group".
        /// </summary>
        public string Caption => LinkId ?? "No Group";
        public bool SymbolVisible => !string.IsNullOrEmpty(Symbol);

        public virtual string Symbol
        {
            get
            {
                // Both null and empty stored symbols read as null, which keeps SymbolVisible
                // false.
                if (string.IsNullOrEmpty(symbol))
                    return null;

                // Each '~' reads back as ':', so a stored "A~B" is shown as "A:B".
                return symbol.Replace('~', ':');
            }

            set
            {
                symbol = value;
                RaisePropertyChanged(() => Symbol);
                // SymbolVisible is computed from Symbol, so its change is raised here alongside
                // Symbol's.
                RaisePropertyChanged(() => SymbolVisible);
            }
        }

        public virtual string LinkId { get; set; }

        public virtual StorableColor LinkColor { get; set; }

        public ICommand ClickCommand { get; private set; }

        public event EventHandler<LinkerControlMenuClickEventArgs> Click;
        protected virtual void OnClick(LinkerControlMenuClickEventArgs e)
        {
            EventHandler<LinkerControlMenuClickEventArgs> handler = Click;
            if (handler != null) handler(this, e);
        }
    }
}
