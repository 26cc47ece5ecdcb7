namespace Jalvivex.ClientTerminal.Part.WebForms
{
    using System;

    /// <summary>
    /// The page of a web form did not answer with HTTP 200.
    /// </summary>
    public class WebFormInaccessibleException : Exception
    {
        public WebFormInaccessibleException(string url, Exception innerException = null)
            : base("Web form " + url + " is not accessible", innerException)
        {
            this.Url = url;
        }

        public string Url { get; private set; }
    }
}
