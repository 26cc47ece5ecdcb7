/*
 * Narrows a shared parameters provider to one login. Queries pass the stored login through, and
 * change events are forwarded only when their key's login matches. Dispose detaches from the
 * wrapped provider's event.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientApi.Users
{
    public class UserParametersProvider<TParameter> : IDisposable
    {
        public event EventHandler<ParametersChangedEventArgs<TParameter>> ParametersChanged;

        private readonly string _login;
        private readonly IParametersProvider<TParameter> _wrappedProvider;

        public UserParametersProvider(string login, IParametersProvider<TParameter> wrappedProvider)
        {
            // The login is lower-cased once and then compared exactly. A provider built with
            // Trader1 stores trader1, so an event keyed by Trader1 is dropped.
            _login = login.ToLowerInvariant();
            _wrappedProvider = wrappedProvider;

            _wrappedProvider.ParametersChanged += OnParametersChanged;
        }

        public void Dispose()
        {
            _wrappedProvider.ParametersChanged -= OnParametersChanged;
        }

        private void OnParametersChanged(object sender, ParametersChangedEventArgs<TParameter> args)
        {
            if(args.Key.Login != _login)
                return;

            ParametersChanged?.Invoke(this, args);
        }

        public List<TParameter> GetAllParameters()
        {
            return _wrappedProvider.GetAllParameters(_login);
        }

        public TParameter FindParameters(Guid segmentId)
        {
            return _wrappedProvider.FindParameters(_login, segmentId);
        }
    }
}
