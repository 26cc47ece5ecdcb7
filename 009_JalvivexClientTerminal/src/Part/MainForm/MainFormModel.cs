/*
 * Holds the main window's bindable state: for each of five servers a connection status, a tooltip
 * string and a failure description. It also holds a flag for a manager user, a flag for a demo
 * session and the current user's name. Every property is virtual so that the interceptor named on
 * the class can intercept it through a generated subclass.
 */
namespace Jalvivex.ClientTerminal.Part.MainForm
{
    using Jalvivex.Common.Auth;
    using Jalvivex.ClientTerminal.Framework.AutoNotify;
    using Castle.Core;

    /// <summary>
    /// Model of main form presenter.
    /// </summary>
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public class MainFormModel : AutoNotifyBaseClass
    {
        /// <summary>
        /// Protected, so instances come from a subclass or proxy rather than from direct
        /// construction.
        /// </summary>
        protected MainFormModel()
        {
        }

        public virtual ServerConnectionStatus DataServerStatus { get; set; }
        public virtual ServerConnectionStatus ExecutionServerStatus { get; set; }
        public virtual ServerConnectionStatus ServerManagerStatus { get; set; }
        public virtual ServerConnectionStatus FilterServerStatus { get; set; }
        public virtual ServerConnectionStatus MessagingServerStatus { get; set; }

        public virtual string DataServerTooltip { get; set;}
        public virtual string ExecutionServerTooltip { get; set; }
        public virtual string ServerManagerTooltip { get; set; }
        public virtual string FilterServerTooltip { get; set; }
        public virtual string MessagingServerTooltip { get; set; }

        public virtual string ExecutionServerFailDescription { get; set;}
        public virtual string DataServerFailDescription { get; set;}
        public virtual string ServerManagerFailDescription { get; set;}
        public virtual string FilterServerFailDescription { get; set; }
        public virtual string MessagingServerFailDescription { get; set; }

        public virtual bool IsCurrentUserManager { get; set; }

        public virtual bool IsDemoSession { get; set; }

        public virtual string CurrentUser { get; set; }
    }
}
