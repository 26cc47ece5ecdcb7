/*
 * Sends chat messages through a JabberClient and keeps group conversations in step with trader
 * parameters. Each parameters change registers the trader's lowercased login as a conversation and
 * as a member of @All. Unless the trader is blocked, it also joins a group named "@" plus the
 * execution server. For a known group, Send delivers the message to every member, but only for
 * managers; any other name gets a single send. The sent message is then recorded in the cache as
 * already read. Dispose unsubscribes from parameter changes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using NLog;

namespace Jalvivex.ClientApi.Auth.JabberClient
{
    public class JabberProxy : IMessageSendingService, IDisposable
    {
        private readonly JabberClient client;
        private readonly JabberConversationsProvider conversationsProvider;
        private readonly IParametersProvider<ImmutableTradingParameters> traderParametersProvider;
        private readonly IAuthenticationService authenticationService;
        private readonly JabberMessagesCache jabberMessagesCache;
        private readonly ICurrentUserService _currentUserService;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Group conversations are named with a leading @. Send also uses that prefix to require
        /// manager rights for group names that are not yet in the map.
        /// </summary>
        private const string GroupAll = "@All";

        /// <summary>
        /// Maps a group name to its member logins; each member set is locked on its own whenever it
        /// is read or written.
        /// </summary>
        private readonly ConcurrentDictionary<string, ISet<string>> groupToUsers =
            new ConcurrentDictionary<string, ISet<string>>();

        public JabberProxy(JabberClient client, JabberConversationsProvider conversationsProvider,
                        IParametersProvider<ImmutableTradingParameters> traderParametersProvider,
                        IAuthenticationService authenticationService,
                        JabberMessagesCache jabberMessagesCache,
                        ICurrentUserService currentUserService)
        {
            this.client = client;
            this.conversationsProvider = conversationsProvider;
            this.traderParametersProvider = traderParametersProvider;
            this.authenticationService = authenticationService;
            this.jabberMessagesCache = jabberMessagesCache;
            _currentUserService = currentUserService;
            this.traderParametersProvider.ParametersChanged += OnTraderParametersChanged;
            // @All is offered as a conversation from the start, before any member joins it.
            conversationsProvider.TryAddConversationAndNotify(GroupAll);
        }

        private void OnTraderParametersChanged(object sender, ParametersChangedEventArgs<ImmutableTradingParameters> e)
        {
            var login = e.Key.Login.ToLowerInvariant();
            var group = "@" + e.Parameters.ExecutionServer;

            // Changes for the user's own login are skipped, with both sides compared in lowercase;
            // a null UncertainLogin never matches.
            if (authenticationService.UncertainLogin?.ToLowerInvariant() == login)
            {
                return;
            }

            conversationsProvider.TryAddConversationAndNotify(login);
            AddUserIntoGroup(login, GroupAll);

            // A blocked trader still joins @All and gets a direct conversation, but is left out of
            // the server group.
            if (e.Parameters.IsBlocked)
            {
                return;
            }
            AddGroupsConversations(group, login);
        }

        private void AddGroupsConversations(string group, string loginToAdd)
        {
            conversationsProvider.TryAddConversationAndNotify(group);
            AddUserIntoGroup(loginToAdd, @group);
        }

        private void AddUserIntoGroup(string login, string group)
        {
            ISet<string> users;
            // The group's set is created on first use; for example, the first login on server X
            // creates @X with that one member.
            if (!groupToUsers.TryGetValue(group, out users))
            {
                users = new HashSet<string>();
                groupToUsers[group] = users;
            }

            lock (users)
            {
                users.Add(login);
            }
        }

        #region IMessageSendingService

        public void Send(string currentConversation, string messageText)
        {
            ISet<string> users;
            if (groupToUsers.TryGetValue(currentConversation, out users))
            {
                // A non-manager's group message is dropped without notice, so nothing is sent or
                // cached.
                if (!_currentUserService.IsManagerOrFailSync())
                {
                    return;
                }

                // Members are copied under the lock so that the network sends run without holding
                // it.
                var userLogins = new List<string>();
                lock (users)
                {
                    userLogins.AddRange(users);
                }
                foreach (var user in userLogins)
                {
                    TrySendMessage(user, messageText);
                }
            }
            else
            {
                // An @-prefixed name that is not yet in the map still needs manager rights, and
                // then goes out as a single address.
                if (currentConversation.StartsWith("@") && !_currentUserService.IsManagerOrFailSync())
                {
                    return;
                }
                TrySendMessage(currentConversation, messageText);
            }

            // Reached only after the sends. The record below stores the sender lowercased and the
            // conversation as the recipient, and marks the message read.
            var uncertainLogin = authenticationService.UncertainLogin;
            if(uncertainLogin == null)
                throw new InvalidOperationException("Attempt to send message to Jabber when not tried to log in");

            var messageRecord = new MessageRecord(uncertainLogin.ToLower(), messageText,DateTime.Now,currentConversation, isRead: true);
            logger.Info("new message sent: {0}", messageRecord);
            jabberMessagesCache.SaveMessage(messageRecord);
        }

        /// <summary>
        /// Send failures are logged and swallowed, so one failing member does not stop delivery to
        /// the rest of a group.
        /// </summary>
        private void TrySendMessage(string user, string messageText)
        {
            try
            {
                client.Send(user, messageText);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Something went wrong during message sending");
            }
        }

        #endregion

        public void Dispose()
        {
            traderParametersProvider.ParametersChanged -= OnTraderParametersChanged;
        }
    }
}
