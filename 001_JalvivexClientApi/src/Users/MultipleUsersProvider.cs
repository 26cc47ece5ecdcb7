/*
 * Keeps a client-side cache of user records keyed by lowercased login, plus a map from manager
 * login to managed logins, fed by bus pushes from the server manager and by request/response
 * calls. When the authentication service reports a manager login, the matching record becomes
 * CurrentUser. Setting a non-null CurrentUser raises CurrentUserLoggedIn and, for managers, starts
 * a chain of UsersDatabaseRequest calls that repeats until an empty response arrives. Single user
 * updates go through HandleUserInternal with notification, which appends the login to the current
 * manager's managed list and raises ForcedManagedLoginsArrived for related providers.
 */
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Auth;
using Jalvivex.Common.Service;
using Jalvivex.Common.Threading;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.ManagerParams;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientApi.Users
{
	public class MultipleUsersProvider : IUsersProvider,
	                                     IMessageHandler<ImmutableUserInfo>,
	                                     IMessageHandler<ImmutableManagerParameters>,
	                                     IDisposable
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Keys are login.ToLower(), so FindUserCaseInsensitive and FindByName match logins
		/// regardless of case.
		/// </summary>
		private readonly ConcurrentDictionary<string, ImmutableUserInfo> userInfoByLoweredLogin;
		/// <summary>
		/// Receives a user only when AddOrUpdateUser reports a new key, so later updates of the
		/// same login are not appended again.
		/// </summary>
		private readonly ConcurrentBag<ImmutableUserInfo> users;
		/// <summary>
		/// Keyed by ManagerLogin exactly as sent, without lowercasing, so lookups in
		/// FindManagedUsers must use the same casing.
		/// </summary>
		private readonly IDictionary<string, System.Collections.ObjectModel.ReadOnlyCollection<string>> tradersByManagers;
		private readonly IBus bus;
		private readonly IRequestResponseSenderService senderService;
		private readonly IAuthenticationService authenticationService;
		private ImmutableUserInfo currentUser;
		/// <summary>
		/// Bus handlers and the users database response handler queue their work here instead of
		/// running it on the delivering thread.
		/// </summary>
		private TasksManager tasksManager = new TasksManager(false);

		public MultipleUsersProvider(IBus bus, IRequestResponseSenderService senderService, IAuthenticationService authenticationService)
		{
			this.bus = bus;
			this.senderService = senderService;
			this.authenticationService = authenticationService;
			userInfoByLoweredLogin = new ConcurrentDictionary<string, ImmutableUserInfo>();
			users = new ConcurrentBag<ImmutableUserInfo>();
			tradersByManagers = new ConcurrentDictionary<string, System.Collections.ObjectModel.ReadOnlyCollection<string>>();

			authenticationService.ServerManagerLoggedIn += AuthenticationServiceManagerLoggedIn;

			bus.Subscribe<ImmutableUserInfo>(this, ChannelNames.IsFromServerManager);
			bus.Subscribe<ImmutableManagerParameters>(this, ChannelNames.IsFromServerManager);
		}

		public void Dispose()
		{
			bus.Unsubscribe<ImmutableUserInfo>(this, ChannelNames.IsFromServerManager);
			bus.Unsubscribe<ImmutableManagerParameters>(this, ChannelNames.IsFromServerManager);
			authenticationService.ServerManagerLoggedIn -= AuthenticationServiceManagerLoggedIn;
		}

		private void AuthenticationServiceManagerLoggedIn(object sender, EventArgs e)
		{
			// If the user's record has not arrived yet, the lookup yields null and CurrentUser
			// stays unset until AddOrUpdateUser inserts that login.
			CurrentUser = FindUserCaseInsensitive(authenticationService.UncertainLogin);
		}

		public ImmutableUserInfo CurrentUser
		{
			get => currentUser;
			// A null value is stored silently; a non-null value raises CurrentUserLoggedIn every
			// time it is assigned, even for the same user again.
			private set
			{
				currentUser = value;
				if(value == null)
					return;
				logger.Info("Current user logged in: {0}", currentUser);

				CurrentUserLoggedIn?.Invoke(currentUser);

				if (currentUser.Role.IsManager())
					LoadManagedUsersAsync();
			}
		}

		public event Action<ImmutableUserInfo> CurrentUserLoggedIn;
		
		private void LoadManagedUsersAsync()
		{
			if (CurrentUser == null)
			{
				logger.Error("We must be logged in before requesting of managed users");
				return;
			}
			
			// Only this first request passes true; follow-up requests sent from the database
			// response handler pass false.
			var request = new UsersDatabaseRequest(true);
			SendAsyncRequest(request);
			logger.Info("Sending first {0}: {1}", nameof(UsersDatabaseRequest), request);
		}

		public void LoadManagedUserAsync(string managedLogin, Action<UserInfoResponse> onResponse = null)
		{
			if (CurrentUser == null)
			{
				logger.Error("We must be logged in before requesting of specific managed user");
				return;
			}
			
			var request = new UserInfoRequest(managedLogin);
			SendAsyncRequest(request, onResponse);
			logger.Info("Sending {0}: {1}", nameof(UserInfoRequest), request);
		}

		private void SendAsyncRequest(UserInfoRequest request, Action<UserInfoResponse> onResponse)
		{
			// The lambda carries the caller's callback, which runs after the user has been
			// processed.
			senderService.SendAsyncRequest<UserInfoRequest, UserInfoResponse>(request, "ServerManager", (req, resp) => OnResponseIfManager(req, resp, onResponse));
		}
		
		private void SendAsyncRequest(UsersDatabaseRequest request)
		{
			senderService.SendAsyncRequest<UsersDatabaseRequest, UsersDatabaseResponse>(request, "ServerManager", OnResponseIfManager);
		}
		
		/// <summary>
		/// Runs directly on the response callback, unlike the database response, which is queued on
		/// tasksManager.
		/// </summary>
		private void OnResponseIfManager(UserInfoRequest request, UserInfoResponse response, Action<UserInfoResponse> outerHandler)
		{
			try
			{
				logger.Debug("{0} arrived on request {1}", nameof(UserInfoRequest), request.RequestId);
				
				if (response.User == null)
				{
					logger.Warn("Got {0} with null {1} will haven't been processed", nameof(UserInfoResponse), nameof(response.User));
					return;
				}

				string currentUserLogin = CurrentUser?.Login;
				if (currentUserLogin == null)
				{
					logger.Error("Manager is not logged in but got managed users");
					return;
				}
				
				try
				{
					logger.Debug("Arrived specially loaded user {0}", response.User);
					HandleUserInternal(response.User, true);
				}
				catch (Exception ex)
				{
					logger.Error(ex, $"error while processing user info request");
					return;
				}
				
				logger.Info("User info succsessfully synchronized.");
			}
			finally
			{
				// The caller's callback runs in every case, including a null user, no logged-in
				// manager or a processing error.
				outerHandler?.Invoke(response);
			}
		}
		
		private void OnResponseIfManager(UsersDatabaseRequest request, UsersDatabaseResponse response)
		{
			logger.Debug("{0} arrived on request {1}", nameof(UsersDatabaseResponse), request);
	
			tasksManager.RunAsync(() =>
			{
				logger.Debug("Start handling response on request {0}", request.RequestId);
				try
				{
					if (response.Users == null || response.Users.Count == 0)
					{
						// An empty response ends the request chain; the logged total comes from
						// the manager parameters, not from the users received.
						tradersByManagers.TryGetValue(currentUser.Login, out var managedUsers);
						
						logger.Info("Users database successfully synchronized. Total users count: {0}", managedUsers?.Count ?? 0);
						return;
					}

					var managedLogins = response.Users.Select(u => u.Login).ToArray();
					logger.Info("Arrived {0} managed users", managedLogins.Length);
					
					logger.Trace(string.Join(", ", managedLogins));
					
					if (managedLogins.Any())
						ManagedLoginsArrived?.Invoke(managedLogins);

					// notifyRelatedProviders is false because the whole batch was already
					// announced through ManagedLoginsArrived, so the manager list is not extended
					// per user.
					foreach(ImmutableUserInfo user in response.Users)
						HandleUserInternal(user, notifyRelatedProviders: false);

					// Requests the next batch only after this one is stored; an exception above
					// skips this line and stops the chain.
					SendAsyncRequest(new UsersDatabaseRequest(false));
				}
				catch (Exception ex)
				{
					logger.Error(ex, "error while processing users database");
				}
			});
		}

		/// <summary>
		/// Exposes the dictionary's values directly, so enumeration reflects entries added
		/// concurrently.
		/// </summary>
		public IEnumerable<ImmutableUserInfo> ContainedUsers => userInfoByLoweredLogin.Values;

		// Returns true if a new object is added, otherwise, false.
		private bool AddOrUpdateUser(ImmutableUserInfo user)
		{
			// Example: login "Bob" is stored under "bob", replacing any earlier record for "BOB".
			string loweredLogin = user.Login.ToLower();
			if(userInfoByLoweredLogin.AddOrUpdate(loweredLogin, user))
			{
				users.Add(user);

				string uncertainLogin = authenticationService.UncertainLogin?.ToLower();
				// Picks up the current user when their record arrives after the login event; it
				// runs only when the key is inserted for the first time.
				if((loweredLogin == uncertainLogin) && (CurrentUser?.Login != uncertainLogin))
					CurrentUser = user;

				return true;
			}
			return false;
		}

		private void AddOrUpdateManagerParameters(ImmutableManagerParameters managerParameters)
		{
			logger.Info("Arrived manager parameters update {0}", managerParameters);
			
			// Replaces the manager's whole list rather than merging with the previous one.
			tradersByManagers[managerParameters.ManagerLogin] = managerParameters.ManagedUsers;
		}

		private ImmutableUserInfo FindUserCaseInsensitive(string userName)
		{
			userInfoByLoweredLogin.TryGetValue(userName.ToLower(), out ImmutableUserInfo user);
			return user;
		}

		public ImmutableUserInfo FindByName(string userName)
		{
			return FindUserCaseInsensitive(userName);
		}

		/// <summary>
		/// Returns null when the name is unknown or not a manager, an empty array when no
		/// parameters have arrived, otherwise the stored list.
		/// </summary>
		public ICollection<string> FindManagedUsers(string managerName)
		{
			ImmutableUserInfo managerUser = FindUserCaseInsensitive(managerName);
			if (managerUser == null)
				return null;

			if (!managerUser.Role.IsManager())
				return null;

			if (!tradersByManagers.TryGetValue(managerName, out var managedUsers))
				return new string[0];

			return managedUsers;
		}

		public event Action<string> UserAdded;
		public event Action<string> UserChanged;
		public event Action<ImmutableManagerParameters> ManagerChanged;
		public event ManagedLoginsArrivedDelegate ManagedLoginsArrived;

		public event ManagedLoginsArrivedDelegate ForcedManagedLoginsArrived;

		private void HandleUserInternal(ImmutableUserInfo message, bool notifyRelatedProviders)
		{
			// UserAdded fires for a new lowered login and UserChanged for a replaced one.
			if(AddOrUpdateUser(message))
				EventUtil.Raise(UserAdded, message.Login);
			else
				EventUtil.Raise(UserChanged, message.Login);

			if (!notifyRelatedProviders)
				return;
			
			string managerLogin = CurrentUser?.Login;
			// Updates to the current user's own record are not treated as managed users; this
			// comparison is case-sensitive.
			if (managerLogin == message.Login)
				return;
			
			if (managerLogin == null)
			{
				logger.Error("We got subordinated user info before get info about self!");
				return;
			}

			var managedUsers = FindManagedUsers(managerLogin);
			if (managedUsers == null)
			{
				logger.Error("User {0} is not manager or not found", managerLogin);
				managedUsers = new string[0];
			}

			// Example: manager "m" manages ["a","b"] and an update for "c" arrives; the stored
			// list becomes a, b, c and ManagerChanged fires. With an empty list nothing is stored,
			// but the forced event below still fires for "c".
			if (managedUsers.Count > 0)
			{
				HandleManagerParametersInternal(new ImmutableManagerParameters(managedUsers.Union(new[] { message.Login }), managerLogin));
			}
			ForcedManagedLoginsArrived?.Invoke(new[] { message.Login });
		}
		
		public void Handle(ImmutableUserInfo message, IDictionary<string, string[]> headers)
		{
			tasksManager.RunAsync(() =>
			{
				logger.Info("Arrived user update {0}", message);
				HandleUserInternal(message, notifyRelatedProviders: true);
				
			});
		}

		public void Handle(ImmutableManagerParameters message, IDictionary<string, string[]> headers)
		{
			tasksManager.RunAsync(() =>
			{
				HandleManagerParametersInternal(message);
			});
		}

		private void HandleManagerParametersInternal(ImmutableManagerParameters message)
		{
			AddOrUpdateManagerParameters(message);
			EventUtil.Raise(ManagerChanged, message);
		}
	}
}
