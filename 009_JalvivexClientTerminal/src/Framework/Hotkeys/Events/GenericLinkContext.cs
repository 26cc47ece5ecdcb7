/*
 * Window event context that also supplies link data, adding it to what HotkeyDefaultWindowContext
 * carries.
 */
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.Common.Utils;
using System;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Events
{
    public class GenericLinkContext : HotkeyDefaultWindowContext, ILinkContext
    {
        private readonly Func<LinkInfo> getLinkInfo;

        /// <param name="getLinkInfo">Method to return actual LinkInfo at the moment (e.g. pass current linked page).</param>
        public GenericLinkContext(IManagedPresenter window, Func<LinkInfo> getLinkInfo) : base(window)
        {
            this.getLinkInfo = getLinkInfo;
        }

        /// <summary>
        /// Calls the supplied delegate on every read, so the value reflects the link at that moment
        /// rather than at construction.
        /// </summary>
        public LinkInfo LinkInfo
        {
            get
            {
                return this.getLinkInfo();
            }
        }
    }
}
