using System;

namespace Jalvivex.ClientTerminal.Part.Alerts.Service {
    /// <summary>
    /// Alert lifecycle events from the server; handlers can run on threads other than the user
    /// interface thread.
    /// </summary>
    public interface IAlertEventsProvider {
        /// <summary>
        /// Fired when alert is triggered (probably result must be shown).
        /// Event arguments contain information about alert details.
        /// </summary>
        event EventHandler<AlertEventArgs> AlertTriggered;

        /// <summary>
        /// Fired when request to the server about alert subscription failed.
        /// Event arguments contain information about alert details and message why error occured.
        /// </summary>
        event EventHandler<AlertEventArgs> AlertSubscriptionFailed;

        /// <summary>
        /// Fired when alert is successfully created on the server.
        /// Event arguments contains information about alert details.
        /// </summary>
        event EventHandler<AlertEventArgs> AlertSubscriptionSucceeded;
    }
}
