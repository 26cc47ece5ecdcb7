/*
 * A box for typing and sending messages. The view builds its view model through a change-notifying
 * proxy that is given the resolved sending service. The model's SendCommand sends Text to the
 * conversation named by the last settings applied, then empties the box. Until ApplySettings has
 * been called, sending does nothing.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Castle.Core;
using Jalvivex.ClientApi.Auth.JabberClient;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Resolver;
using Jalvivex.ClientTerminal.Framework.Wpf.Commands;
using Jalvivex.ClientTerminal.Part.MessagesForm;

namespace Jalvivex.ClientTerminal.Part.MessageInputControl
{
    /// <summary>
    /// The box a message is typed in and sent from.
    /// </summary>
    public partial class MessageInputControlView : UserControl
    {
        public MessageInputControlView()
        {
            // The view model is created before InitializeComponent so the XAML bindings find it,
            // and the proxy creator passes the sending service to the protected constructor.
            ViewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<MessageInputControlViewModel>(ObjectResolver.Instance.Resolve<IMessageSendingService>());
            InitializeComponent();
        }

        public MessageInputControlViewModel ViewModel { get; private set; }
    }

    /// <summary>
    /// Sends the typed text to the settings' current conversation and clears it.
    /// </summary>
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class MessageInputControlViewModel : AutoNotifyBaseClass, IDisposable
    {
        private readonly IMessageSendingService sendingService;
        private MessagesFormSettings settings;

        protected MessageInputControlViewModel(IMessageSendingService sendingService)
        {
            this.sendingService = sendingService;
            SendCommand = new SimpleDelegateCommand((command, parameter) => Send());
        }

        public virtual string Text { get; set; }

        public ICommand SendCommand { get; private set; }

        public void ApplySettings(MessagesFormSettings newSettings)
        {
            settings = newSettings;
        }

        public void Send()
        {
            // Nothing is sent without settings, without a current conversation, or when Text is
            // null, empty or only whitespace; for example, a Text of "  " stays in the box.
            if (settings == null || string.IsNullOrEmpty(settings.CurrentConversation) || string.IsNullOrWhiteSpace(Text))
                return;
            sendingService.Send(settings.CurrentConversation, Text);
            // Text is cleared only after the service call returns, so a Send that throws leaves
            // the text in the box.
            Text = string.Empty;
        }

        public virtual void Dispose()
        {
            settings = null;
        }
    }
}
