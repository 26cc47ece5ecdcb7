/*
 * Registration window whose scripting object lets the page report a finished registration.
 * Completed raises UserRegistered with the new login and then sets DialogResult, which closes the
 * dialog.
 */
namespace Jalvivex.ClientTerminal.Part.WebForms.RegistrationForm
{
    using Jalvivex.ClientTerminal.Framework.Manager.Views;
    using System;
    using System.Windows;

    public class RegistrationFormView : BaseWebFormView, IRegistrationFormView
    {
        public RegistrationFormView() :this(new ExternalObject())
        {

        }

        /// <summary>
        /// The base constructor runs first and sets the object's Window, and Form is set here.
        /// Width and Height of 1 are below the minimums, so WPF opens the window at its minimum
        /// size of 400 by 500.
        /// </summary>
        public RegistrationFormView(ExternalObject externalObject) : base(externalObject)
        {
            externalObject.Form = this;
            this.MinWidth = 400;
            this.MinHeight = 500;
            this.Width = 1;
            this.Height = 1;
        }

        public event EventHandler<UserRegisteredEventArgs> UserRegistered;

        protected virtual void RaiseUserRegistered(UserRegisteredEventArgs e)
        {
            this.UserRegistered?.Invoke(this, e);
        }

        /// <summary>
        /// Nested so it can call the protected RaiseUserRegistered of its form.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        public class ExternalObject : BaseExternalObject
        {
            public RegistrationFormView Form { get; set; }

            public void Completed(string newLogin)
            {
                // The event is raised before DialogResult is set, so the presenter already holds
                // NewLogin when ShowDialog returns.
                this.Form.RaiseUserRegistered(new UserRegisteredEventArgs(newLogin));
                this.Form.DialogResult = true;
            }
        }

        #region IRegistrationFormView Methods

        void IWindowOperations.Close()
        {
            this.Close();
        }

        event EventHandler IWindowOperations.Activated
        {
            add { this.Activated += value; }
            remove { this.Activated -= value; }
        }

        #endregion
    }

    /// <summary>
    /// Event data (args) that are passed to a user registration call back handler
    /// </summary>
    public class UserRegisteredEventArgs : EventArgs
    {
        private readonly string newLogin;

        public UserRegisteredEventArgs(string newLogin)
        {
            this.newLogin = newLogin;
        }

        public string NewLogin { get { return this.newLogin; } }
    }
}
