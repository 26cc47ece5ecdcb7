/*
 * Exposes the current user's parameters, either as a full list or looked up by segment id, and
 * raises an event when they change.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientApi.Users
{
    public interface ICurrentUserParametersProvider<TParameter>
    {
        event EventHandler<ParametersChangedEventArgs<TParameter>> ParametersChanged;
        List<TParameter> GetAllParameters();
        TParameter FindParameters(Guid segmentId);
    }
}
