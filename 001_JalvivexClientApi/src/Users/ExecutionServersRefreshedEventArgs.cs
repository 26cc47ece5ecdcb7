/*
 * Event data carrying a set of refreshed trading parameters and whether the change was forced.
 * AlteRorParametersProvider groups these parameters by execution server and passes IsForcedChange
 * on as forceInactive.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;

namespace Jalvivex.ClientApi.Users
{
    public class ExecutionServersRefreshedEventArgs : EventArgs
    {
        private readonly IReadOnlyCollection<ITradingParameters> _parameters;

        public ExecutionServersRefreshedEventArgs(IReadOnlyCollection<ITradingParameters> parameters, bool isForced)
        {
            _parameters = parameters;
            IsForcedChange = isForced;
        }

		public IEnumerable<ITradingParameters> Parameters => _parameters;

        public bool IsForcedChange { get; }
    }
}
