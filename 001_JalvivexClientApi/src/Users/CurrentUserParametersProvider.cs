/*
 * Narrows a general parameters provider to the current user. The constructor starts loading that
 * user, and when the load completes it wraps the provider in a UserParametersProvider for the
 * user's login. From then on it re-raises that provider's ParametersChanged. Until the load
 * completes, GetAllParameters returns an empty list and FindParameters returns null.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;

namespace Jalvivex.ClientApi.Users
{
    public class CurrentUserParametersProvider<TParameter> : ICurrentUserParametersProvider<TParameter>, IDisposable where TParameter : class
    {
        /// <summary>
        /// This field is not readonly because the continuation assigns it after the constructor has
        /// returned.
        /// </summary>
        private UserParametersProvider<TParameter> _userParametersProvider;
        private readonly IParametersProvider<TParameter> _wrappedProvider;
            
        public event EventHandler<ParametersChangedEventArgs<TParameter>> ParametersChanged;

        public CurrentUserParametersProvider(ICurrentUserService currentUserService, IParametersProvider<TParameter> wrappedProvider)
        {
            _wrappedProvider = wrappedProvider;
            // The continuation runs asynchronously, so the members below must cope with
            // _userParametersProvider still being null.
            currentUserService.GetUserAsync().ContinueWith(OnCurrentUserLoaded);
        }

        public void Dispose()
        {
            // The user may not have loaded yet, and then there is no subscription to remove.
            if (_userParametersProvider != null)
                _userParametersProvider.ParametersChanged -= OnParametersChanged;
        }
        
        private void OnCurrentUserLoaded(System.Threading.Tasks.Task<ImmutableUserInfo> task)
        {
            _userParametersProvider = new UserParametersProvider<TParameter>(task.Result.Login, _wrappedProvider);
            _userParametersProvider.ParametersChanged += OnParametersChanged;
        }

        private void OnParametersChanged(object sender, ParametersChangedEventArgs<TParameter> args)
        {
            // The event is re-raised with this provider as the sender and with the inner args
            // unchanged.
            ParametersChanged?.Invoke(this, args);
        }

        public List<TParameter> GetAllParameters() => _userParametersProvider == null ? new List<TParameter>() : _userParametersProvider.GetAllParameters();
        public TParameter FindParameters(Guid segmentId) => _userParametersProvider?.FindParameters(segmentId);
    }
}
