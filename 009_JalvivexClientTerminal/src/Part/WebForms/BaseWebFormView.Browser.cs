namespace Jalvivex.ClientTerminal.Part.WebForms
{
    using System;
    using Jalvivex.ClientTerminal.Framework.Manager.Views;

    /// <summary>
    /// The page of a web form: its address, and the object its scripts call back (window.external).
    /// </summary>
    public partial class BaseWebFormView
    {
        public string Url
        {
            get { return this.BrowserView.Url; }
            set { this.BrowserView.Url = value; }
        }

        public object External
        {
            get { return this.BrowserView.External; }
            set { this.BrowserView.External = value; }
        }

        /// <summary>
        /// The form does not outlive the application.
        /// </summary>
        public void OnApplicationExit()
        {
            this.Dispatcher.BeginInvoke(new Action(this.Close));
        }

        void IWindowOperations.Close()
        {
            this.Close();
        }

        event EventHandler IWindowOperations.Activated
        {
            add { this.Activated += value; }
            remove { this.Activated -= value; }
        }
    }
}
