/*
 * Holds the login form's fields as virtual auto-properties on an abstract class, with the
 * interceptor named in the attribute attached to it; IsTwoSteps is derived rather than stored.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.LoginControl
{
    /// <summary>
    /// Model of LoginView
    /// </summary>
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class LoginModel : AutoNotifyBaseClass
    {
        public virtual string UserName { get; set; } 
        public virtual string ServerName { get; set; }
        public virtual string ServerPort { get; set; }
        public virtual bool IsSimulationMode { get; set; }
        public virtual string Code { get; set; } 
        /// <summary>
        /// True for any non-empty Code, e.g. "4821"; null or "" gives false.
        /// </summary>
        public bool IsTwoSteps { get { return !string.IsNullOrEmpty(Code); } }
    }
}
