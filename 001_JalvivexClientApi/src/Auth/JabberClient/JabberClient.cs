/*
 * Keeps an XMPP connection to a messaging server alive and feeds incoming messages into a message
 * cache and a conversations provider. SetCredentials stores the login, password, host and port
 * before Start, which turns reconnecting on and starts a Pulser built around Reconnect. Each
 * attempt in StartInternal closes any previous client, builds a new one and moves Status to
 * Connecting, then to LoggedIn or back to Connecting on failure. OnError sets Disconnected so a
 * later attempt rebuilds the client, and Stop turns reconnecting off and closes the client.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Security.Authentication;
using Jalvivex.Common.Auth;
using Jalvivex.Common.Utils;
using NLog;
using S22.Xmpp;
using S22.Xmpp.Client;
using S22.Xmpp.Core;
using S22.Xmpp.Im;

namespace Jalvivex.ClientApi.Auth.JabberClient;

/// <summary>
/// Messaging server integration.
/// </summary>
public class JabberClient: IJabberChannel
{
    private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        
    private readonly JabberMessagesCache jabberMessagesCache;
    private readonly JabberConversationsProvider jabberConversationsProvider;
    /// <summary>
    /// Lock object held while a client is built or torn down.
    /// </summary>
    private readonly object clientInitialization = new object();
    private XmppClient client;
    private string login;
    private string password;
    private string host;
    private int port;
    /// <summary>
    /// Raw text of the latest failure. It is cleared at the start of every attempt and set by the
    /// catch blocks or OnError.
    /// </summary>
    private string failDescription;
    private readonly Pulser pulser;
    /// <summary>
    /// StartInternal checks this after its teardown, so a pulse arriving after Stop builds no new
    /// client.
    /// </summary>
    private bool isReconnectEnabled = true;
    private ServerConnectionStatus status = ServerConnectionStatus.Disconnected;

    public JabberClient(
        JabberMessagesCache jabberMessagesCache,
        JabberConversationsProvider jabberConversationsProvider
    )
    {
        this.jabberMessagesCache = jabberMessagesCache;
        this.jabberConversationsProvider = jabberConversationsProvider;
        pulser = new Pulser(Reconnect, 1000, false);
    }

    private void Reconnect()
    {
        StartInternal();
    }

    public void SetCredentials(string login, string password, string host, int port)
    {
        // Credentials can be replaced while Connecting; the next client built uses them.
        if (client != null && status == ServerConnectionStatus.LoggedIn)
        {
            throw new InvalidOperationException("Failed to apply credentials. messaging server is already connected");
        }

        // The login is lowercased before it is stored and before it is passed to the conversations
        // provider.
        this.login = login.ToLowerInvariant();
        this.password = password;
        this.host = host;
        this.port = port;
        jabberConversationsProvider.SetIdentity(this.login);
    }

    public ServerConnectionStatus Status
    {
        get => status;
        // Every assignment raises StatusChanged, even when the value is unchanged, such as
        // Connecting to Connecting after a failed attempt.
        protected set
        {
            var oldStatus = status;
            status = value;
            RaiseStatusChanged(oldStatus, value);
        }
    }

    public event EventHandler<StatusChangedEventArgs> StatusChanged;

    protected virtual void RaiseStatusChanged(
        ServerConnectionStatus oldStatus, 
        ServerConnectionStatus newStatus
    ){
        EventUtil.Raise( StatusChanged, this, new StatusChangedEventArgs(
            oldStatus, 
            newStatus,
            "MessagingServer"
        ));
    }

    /// <summary>
    /// Begin connection if login and password were supplied by SetCredentials()
    /// </summary>
    public void Start()
    {
        isReconnectEnabled = true;
        pulser.Start(true);
    }
        
    private void StartInternal(){
        if (status == ServerConnectionStatus.LoggedIn) return; // is already connected
        // This flag must be read before failDescription is cleared. Example: an attempt fails with
        // an IOException, leaving "Cannot connect" and Connecting. On the next pulse the flag is
        // false, so the repeated IO or authentication warning is skipped. XMPP and other failures
        // are always logged.
        var needToErrorLog = !(failDescription != null && Status == ServerConnectionStatus.Connecting);
        failDescription = null;
        // Any old client is closed even when reconnecting is off. This also raises Disconnected
        // whenever a client existed.
        StopInternal();
        if (!isReconnectEnabled) return; // is disabled
        lock (clientInitialization){
            client = new XmppClient(host, login, password, port, true, null);
            client.Message += OnMessage;
            client.Error += OnError;
            // Connecting is raised before Connect is called.
            Status = ServerConnectionStatus.Connecting;
            try{
                client.Connect();
                Status = ServerConnectionStatus.LoggedIn;
            }catch (IOException e){
                failDescription = "Cannot connect";
                if (needToErrorLog)
                    logger.Warn("Cannot connect to server: {0}", e.Message);
                // Failed attempts end at Connecting, which the next attempt uses to decide whether
                // to suppress its warning.
                Status = ServerConnectionStatus.Connecting;
            }catch(AuthenticationException e){
                failDescription = "Authentication failed";
                if (needToErrorLog)
                    logger.Warn("Exception on connect to the messaging server: {0}", e.Message);
                Status = ServerConnectionStatus.Connecting;
            }catch (XmppException e){
                failDescription = "XMPP failed";
                logger.Warn(e, "Exception on connect to the messaging server");
                Status = ServerConnectionStatus.Connecting;
            }catch (Exception e){
                failDescription = "failed to connect";
                logger.Error(e, "Exception on connect to the messaging server");
                Status = ServerConnectionStatus.Connecting;
            }
        }
    }

    /// <summary>
    /// Terminate connection
    /// </summary>
    public void Stop(){
        pulser.Stop();
        isReconnectEnabled = false;
        StopInternal();
    }

    private void StopInternal(){
        if (client == null) return; // is already disconnected
        lock (clientInitialization){
            // Handlers are detached and Close is tried only when Im is non-null; otherwise the
            // client is simply dropped.
            if (client.Im != null){
                client.Message -= OnMessage;
                client.Error -= OnError;
                try{
                    if (client.Connected)
                        client.Close();
                }catch (IOException e){
                    logger.Warn(e, "I/O issue in jabber client on channel close");
                }catch (Exception e){
                    logger.Error(e, "error in jabber client on channel close");
                }
            }
            client = null;
        }
        // Reached only when a client existed, so Disconnected is not raised twice.
        Status = ServerConnectionStatus.Disconnected;
    }

    private void OnError(object sender, S22.Xmpp.Im.ErrorEventArgs e)
    {
        // The client is kept here. Disconnected lets the next StartInternal pass its connected
        // check and rebuild the client.
        failDescription = e.Reason;
        // IO errors are logged as warnings; all other errors are logged as errors.
        if (e.Exception is IOException){
            logger.Warn(e.Exception, "I/O issue in jabber client. reason={0}", e.Reason);
        }else{
            logger.Error(e.Exception, "error in jabber client. reason={0}", e.Reason);
        }
        Status = ServerConnectionStatus.Disconnected;
    }

    private void OnMessage(object sender, MessageEventArgs e){
        // The record takes the node parts of the sender and recipient and starts unread.
        var message =
            new MessageRecord(e.Message.From.Node, e.Message.Body, e.Message.Timestamp, e.Message.To.Node, isRead: false);
        logger.Info("new message received: {0}", message);
        // The conversation is registered before the message is stored.
        jabberConversationsProvider.TryAddConversationAndNotify(e.Jid.Node);
        jabberMessagesCache.SaveMessage(message);
    }

    /// <summary>
    /// Localizes the stored failure text, which is null when no failure has been recorded since the
    /// last attempt began.
    /// </summary>
    public LocalizedString FailDescription => Strings.T(failDescription);

    public void Dispose()
    {
        // Stop runs before the pulser is disposed.
        Stop();
        pulser.Dispose();
    }

    public void Send(string currentConversation, string messageText)
    {
        // This needs a client built by StartInternal, because client is null after Stop or before
        // the first attempt. The recipient is the conversation name at the client's hostname.
        client.SendMessage(
                               new Jid(client.Hostname, currentConversation), messageText);
    }
}
