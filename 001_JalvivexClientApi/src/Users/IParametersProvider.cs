/*
 * Serves parameters keyed by login: one entry per login and segment id, or all entries for a
 * login, and raises an event when they change.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientApi.Users
{
    public interface IParametersProvider<TParameter>
    {
        event EventHandler<ParametersChangedEventArgs<TParameter>> ParametersChanged;
        TParameter FindParameters(string login, Guid segmentId);
        List<TParameter> GetAllParameters(string login);
    }
}
