using System;

namespace Jalvivex.ClientTerminal.Framework.Filter
{
    /// <summary>
    /// Arguments of the event, indicating that the new filter is requested.
    /// </summary>
    public class FilterChangedEventArgs : EventArgs
    {
        private readonly string filter;

        /// <summary>
        /// Carries the raw filter text; null or empty later clears filtering.
        /// </summary>
        public FilterChangedEventArgs(string filter)
        {
            this.filter = filter;
        }

        public string Filter
        {
            get
            {
                return filter;
            }
        }
    }
}
