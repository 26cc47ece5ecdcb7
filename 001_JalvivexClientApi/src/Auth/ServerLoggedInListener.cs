/*
 * Base for components that react when one of a fixed set of server channels logs in. The
 * constructor subscribes to the multiplexor's ServerStatusChanged event, the handler filters by
 * status and channel name, and derived classes implement HandleServerLoggedIn. Dispose removes the
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Auth;

namespace Jalvivex.ClientApi.Auth
{
   /// <summary>
   /// Reacts when one of the given server channels becomes LoggedIn, and unsubscribes on Dispose.
   /// </summary>
   public abstract class ServerLoggedInListener : IDisposable
   {
      protected ServerLoggedInListener(IServersMultiplexor serversMultiplexor, params string[] serverChannelNames)
      {
         _serversMultiplexor = serversMultiplexor;
         IEnumerable<string> channelNames = serverChannelNames;
         // A null params array yields an empty set, so no channel ever matches.
         _serverChannelNames = new HashSet<string>(channelNames ?? Enumerable.Empty<string>());
         serversMultiplexor.ServerStatusChanged += OnServerStatusChanged;
      }

      public virtual void Dispose()
      {
         _serversMultiplexor.ServerStatusChanged -= OnServerStatusChanged;
      }

      private void OnServerStatusChanged(object sender, ServerStatusChangedArgs e)
      {
         // Only the LoggedIn status is handled; HandleServerNotLoggedIn is never called from
         // here.
         if (e.Status != ServerConnectionStatus.LoggedIn)
         {
            return;
         }

         // A channel matches when its own name or its general channel name is in the set, so
         // listing a general name covers its specific channels.
         if (!_serverChannelNames.Contains(e.ServerChannelName) && !_serverChannelNames.Contains(ChannelNames.GeneralChannelName(e.ServerChannelName)))
         {
            return;
         }

         HandleServerLoggedIn(e.ServerChannelName, e.Capabilities);
      }

      protected abstract void HandleServerLoggedIn(string serverChannelName, IList<string> capabilities);

      protected virtual void HandleServerNotLoggedIn(string serverChannelName)
      {
      }

      private readonly IServersMultiplexor _serversMultiplexor;
      private readonly HashSet<string> _serverChannelNames;
   }
}
