/*
 * Exposes two flags, available and on, plus a StateChanged event for subscribers.
 */
namespace Jalvivex.Risks.TraderState
{
    using System;

    public interface IAutoflatIndicator
    {
        event EventHandler StateChanged;

        bool IsAvailable { get; }

        bool IsOn { get; }
    }
}
