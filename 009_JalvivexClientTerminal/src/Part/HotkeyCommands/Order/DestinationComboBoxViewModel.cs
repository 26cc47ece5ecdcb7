/*
 * Backs a destination combo box whose first item is the display name of DestinationSource.Current,
 * followed by named destinations. The selection is stored as a source plus a fixed destination
 * string, and SelectedValue converts between that pair and the item text. SetDestinationsProvider
 * attaches a provider, and its TraderSettingsChanged event triggers UpdateDestinations.
 * SetDestinations replaces every item after the first. The constructor sets up context resolution
 * into UI and background resolvers, and Dispose detaches the provider handler and releases that
 * setup.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.Common.Utils;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract partial class DestinationComboBoxViewModel : AutoNotifyBaseClass, System.IDisposable, IDestinationComboBoxViewModelUI, IDestinationComboBoxViewModelBg
    {

        /// <summary>
        /// Current provider, kept so its handler can be detached when the provider is replaced or
        /// on Dispose.
        /// </summary>
        private IDestinationsProvider destinationsProvider;

        /// <summary>
        /// Index 0 holds the Current entry. SetDestinations only removes from index 1, and
        /// SelectedValue compares against this entry to tell Current from a fixed destination.
        /// </summary>
        private readonly ObservableCollection<string> items = new ObservableCollection<string> { DisplayNameHelper.GetEnumValueDisplayName(DestinationSource.Current) };
        private DestinationSource vmDestinationSource;
        private string vmFixedDestination;
        private readonly IDestinationComboBoxViewModelUI uiResolver;
        private readonly IDestinationComboBoxViewModelBg backgroundResolver;
        /// <summary>
        /// Returned by SetupContextResolution, which also fills both resolver fields through its
        /// out parameters in the constructor; disposed in Dispose.
        /// </summary>
        private readonly System.IDisposable contextResolverHandle;

        /// <summary>
        /// Cached once so both setters and SetDestinations can raise the change notification for
        /// SelectedValue by name.
        /// </summary>
        private readonly string selectedValuePropertyName;

        /// <summary>
        /// <para>Constructs a new instance of a destination combo box view model using the supplied dispatcher to route context.</para>
        /// </summary>
        /// <param name="uiDispatcher">the <see cref="IDispatcherProvider"/> associated with the UI context.</param>
        protected DestinationComboBoxViewModel(
            IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker,
            IDispatcherProvider uiDispatcher)
        {
            selectedValuePropertyName = Property.NameOf<string>(() => SelectedValue);
            contextResolverHandle = ContextResolutionUtil.SetupContextResolution<DestinationComboBoxViewModel,
                    IDestinationComboBoxViewModelUI, IDestinationComboBoxViewModelBg>(
                uiDispatcher, this, uiContextChecker, backgroundContextChecker,
                out uiResolver, out backgroundResolver);
        }

        /// <summary>
        /// <para>Constructs a new instance of a destination combo box view model using the supplied dispatcher to route context.</para>
        /// </summary>
        /// <param name="uiDispatcher">the <see cref="IDispatcherProvider"/> associated with the UI context.</param>
        public static DestinationComboBoxViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreator.Instance.Create<DestinationComboBoxViewModel,
                    IDestinationComboBoxViewModelUI, IDestinationComboBoxViewModelBg>
                (new object[] { uiDispatcher });
        }

        #region IDestinationComboBoxViewModelUI relevant

        /// <summary>
        /// Selected Destination
        /// </summary>
        public virtual DestinationSource VmDestinationSource
        {
            get => vmDestinationSource;
            set
            {
                vmDestinationSource = value;
                // Notifies SelectedValue rather than this property, because SelectedValue is
                // derived from both the source and the fixed destination.
                RaisePropertyChanged(selectedValuePropertyName);
            }
        }

        public virtual string VmFixedDestination
        {
            get => vmFixedDestination;
            set
            {
                vmFixedDestination = value;
                RaisePropertyChanged(selectedValuePropertyName);
            }
        }

        public virtual string SelectedValue
        {
            // Example: source Current gives the Current item text; source Fixed with
            // VmFixedDestination "X" gives "X", even if "X" is no longer in Items.
            get => VmDestinationSource == DestinationSource.Current ? items[0] : VmFixedDestination;
            set
            {
                // Any value equal to the first item's text means Current, so a destination whose
                // name matches that text cannot be chosen as fixed.
                if (value == items[0])
                {
                    VmDestinationSource = DestinationSource.Current;
                }
                else
                {
                    // The destination is stored before the source is switched, so when the source
                    // change notifies SelectedValue, the getter already reads the new destination.
                    VmFixedDestination = value;
                    VmDestinationSource = DestinationSource.Fixed;
                }
            }
        }

        public ObservableCollection<string> Items => items;

        public void SetDestinationsProvider(IDestinationsProvider destinationsProvider)
        {
            // Detach from the previous provider first, so that replacing it does not leave an old
            // subscription still calling UpdateDestinations.
            if (this.destinationsProvider != null)
            {
                this.destinationsProvider.TraderSettingsChanged -= OnDestinationsProviderTraderSettingsChanged;
            }

            this.destinationsProvider = destinationsProvider;
            if (this.destinationsProvider == null)
            {
                return;
            }

            // Fills the list right away instead of waiting for the first settings change. Passing
            // null only removes the old handler.
            UpdateDestinations();

            this.destinationsProvider.TraderSettingsChanged += OnDestinationsProviderTraderSettingsChanged;
        }

        private void OnDestinationsProviderTraderSettingsChanged(object sender, TraderSettingsChangedEventArgs e)
        {
            UpdateDestinations();
        }

        void IDestinationComboBoxViewModelUI.SetDestinations(List<string> list)
        {
            // Keeps the Current entry at index 0 and drops the rest one at a time, so the
            // ObservableCollection raises a removal for each item.
            while (items.Count > 1)
            {
                items.RemoveAt(1);
            }

            foreach (var destination in list)
            {
                items.Add(destination);
            }

            // Raised after the refill so bound controls re-read the selection against the new
            // list.
            RaisePropertyChanged(selectedValuePropertyName);
        }


        #endregion

        /// <summary>
        /// <para>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</para>
        /// </summary>
        public virtual void Dispose()
        {
            // Detaches only when a provider is set; after SetDestinationsProvider(null) there is
            // no handler to remove.
            if (destinationsProvider != null)
            {
                destinationsProvider.TraderSettingsChanged -= OnDestinationsProviderTraderSettingsChanged;
            }

            contextResolverHandle.Dispose();
        }
    }
}
