/*
 * Lists destination names for a market, optionally for a given trader, and raises an event when
 * trader settings change.
 */
using System;
using Jalvivex.Common.Domain;
using Jalvivex.Config.Enums;
using Jalvivex.ClientApi.Exec.Events;

namespace Jalvivex.ClientApi.Exec
{
    public interface IDestinationsProvider
    {
        event EventHandler<TraderSettingsChangedEventArgs> TraderSettingsChanged;

        string[] GetDestinationsList(string traderId, MajorMarkets market);
        string[] GetDestinationsList(MajorMarkets market);
    }
}
