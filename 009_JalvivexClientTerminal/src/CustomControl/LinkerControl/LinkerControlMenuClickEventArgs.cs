/*
 * Event data for a link-menu click, carrying the clicked entry's LinkId, which is null for the
 * unlinked entry.
 */
using System;

namespace Jalvivex.ClientTerminal.CustomControl.LinkerControl
{
    public class LinkerControlMenuClickEventArgs : EventArgs
    {
        public string LinkId { get; private set; }

        public LinkerControlMenuClickEventArgs(string linkId)
        {
            LinkId = linkId;
        }
    }
}
