/*
 * Tracks the logged-in user by completing a task source when the users provider reports a login,
 * so callers can either block on it with a timeout or await it. Most synchronous queries go
 * through WaitCurrentUser, which returns null when the authentication service has no pending login
 * and otherwise waits for the source. Manager-parameter updates from the provider are stored and
 * raised again, but only when they belong to the current user. The constructor subscribes to both
 * provider events and Dispose detaches them.
 */
using System;
using System.Threading.Tasks;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.ManagerParams;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using NLog;

namespace Jalvivex.ClientApi.Auth
{
    public class CurrentUserService : ICurrentUserService, IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly IAuthenticationService authenticationService;
        private readonly IUsersProvider usersProvider;

        /// <summary>
        /// The first login completes this source. Each later login swaps in a new,
        /// already-completed source, so tasks handed out earlier keep the first user while new
        /// callers see the latest one.
        /// </summary>
        private TaskCompletionSource<ImmutableUserInfo> currentUserSource;
        private ImmutableManagerParameters currentUserManagerParameters;

        /// <summary>
        /// Wait limit used whenever a caller passes no timeout. It starts at ten seconds and can be
        /// changed through StandardTimeout.
        /// </summary>
        private TimeSpan standardTimeout;

        public CurrentUserService(IAuthenticationService authenticationService, IUsersProvider usersProvider)
        {
            this.authenticationService = authenticationService;
            this.usersProvider = usersProvider;

            standardTimeout = TimeSpan.FromSeconds(10);

            currentUserSource = new TaskCompletionSource<ImmutableUserInfo>();

            usersProvider.CurrentUserLoggedIn += OnUsersProviderCurrentUserLoggedIn;
            usersProvider.ManagerChanged += OnUsersProviderManagerChanged;
        }

        public void Dispose()
        {
            usersProvider.ManagerChanged -= OnUsersProviderManagerChanged;
            usersProvider.CurrentUserLoggedIn -= OnUsersProviderCurrentUserLoggedIn;
        }

        public TimeSpan StandardTimeout
        {
            get => standardTimeout;
            set => standardTimeout = value;
        }

        public event Action<ImmutableManagerParameters> ManagerParametersChanged;

        private void OnUsersProviderManagerChanged(ImmutableManagerParameters managerParameters)
        {
            // GetCurrentUserSync blocks up to the timeout and throws if no login was attempted, so
            // this handler can throw on the provider's thread. Parameters for other managers are
            // ignored.
            if (managerParameters.ManagerLogin != GetCurrentUserSync().Login)
            {
                return;
            }

            currentUserManagerParameters = managerParameters;

            ManagerParametersChanged?.Invoke(managerParameters);
        }

        private void OnUsersProviderCurrentUserLoggedIn(ImmutableUserInfo currentUser)
        {
            // TrySetResult fails only when the source already holds a user, which is the case for
            // every login after the first.
            if (!currentUserSource.TrySetResult(currentUser))
            {
                var newSource = new TaskCompletionSource<ImmutableUserInfo>();
                newSource.SetResult(currentUser);
                currentUserSource = newSource;
            }
        }

        public bool IsSupermanagerSync()
        {
            var user = FindCurrentUserSync();
            if (user == null)
            {
                logger.Error("Attemp to get role for user not logged in");
                return false;
            }
            return user.Role == UserRole.SuperManager;
        }


        public ImmutableManagerParameters FindManagerParameters()
        {
            return currentUserManagerParameters;
        }

        public ImmutableUserInfo FindCurrentUserSync()
        {
            // Here default is a null TimeSpan?, so WaitCurrentUser falls back to standardTimeout.
            return WaitCurrentUser(timeout: default);
        }

        private ImmutableUserInfo WaitCurrentUser(TimeSpan? timeout)
        {
            // A null UncertainLogin means no login has been attempted, so there is nothing to wait
            // for and callers get null instead of blocking.
            if (authenticationService.UncertainLogin == null)
            {
                return null;
            }

            // This blocks the calling thread. For example, with the default ten seconds and no
            // login event in that time, the exception below is thrown.
            if (!currentUserSource.Task.Wait(timeout ?? standardTimeout))
            {
                throw new InvalidOperationException($"We didn't receive out user ({authenticationService.UncertainLogin}) from server manager in {(timeout ?? standardTimeout).TotalSeconds} seconds");
            }

            return currentUserSource.Task.Result;
        }

        public ImmutableUserInfo GetCurrentUserSync()
        {
            var user = FindCurrentUserSync();
            if (user == null)
            {
                throw new InvalidOperationException("Nobody tried to log in");
            }

            return user;
        }


        public bool IsManagerOrFailSync()
        {
            var user = FindCurrentUserSync();
            if (user == null)
            {
                throw new InvalidOperationException("User unknown at the moment");
            }
            return user.Role.IsManager();
        }

        public bool IsManagerSync()
        {
            var user = FindCurrentUserSync();
            return user != null && user.Role.IsManager();
        }

        public string FindLoginSync(TimeSpan? timeout = default)
        {
            // Unlike the other sync methods, this one passes the caller's timeout through.
            var user = WaitCurrentUser(timeout);
            if (user == null)
            {
                logger.Warn("User not tried to log in");
                return null;
            }
            return user.Login;
        }

        public string GetLoginOrFailSync()
        {
            var user = FindCurrentUserSync();
            if (user == null)
            {
                throw new InvalidOperationException("User not tried to log in");
            }
            return user.Login;
        }

        public Task<ImmutableUserInfo> GetUserAsync()
        {
            // This never times out; the task stays pending until the first login event arrives.
            return currentUserSource.Task;
        }


    }
}
