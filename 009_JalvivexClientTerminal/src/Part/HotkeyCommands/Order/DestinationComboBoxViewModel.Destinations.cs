using System;
using System.Linq;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    public abstract partial class DestinationComboBoxViewModel
    {
        private void UpdateDestinations()
        {
            backgroundResolver.LoadDestinations();
        }

        /// <summary>
        /// A hotkey is not bound to a market, so the list holds the destinations of every market, each once.
        /// </summary>
        void IDestinationComboBoxViewModelBg.LoadDestinations()
        {
            var provider = destinationsProvider;
            if (provider == null)
                return;

            uiResolver.SetDestinations(Enum.GetValues(typeof(MajorMarkets)).Cast<MajorMarkets>()
                .Where(market => market != MajorMarkets.Unknown)
                .SelectMany(market => provider.GetDestinationsList(market) ?? new string[0])
                .Distinct().ToList());
        }
    }
}
