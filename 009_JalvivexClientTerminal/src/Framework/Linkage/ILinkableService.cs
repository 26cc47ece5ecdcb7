/*
 * Service linked by a value of reference type TLinkData. It can take a parent of the same kind and
 * raises LinkChanged with the typed link.
 */
using Jalvivex.ClientTerminal.Framework.Manager;
using System;

namespace Jalvivex.ClientTerminal.Framework.Linkage
{
    public interface ILinkableService<TLinkData> where TLinkData : class
    {
        TLinkData Link { get; set; }
        event EventHandler<LinkChangedEventArgs<TLinkData>> LinkChanged;
        void SetParent(ILinkableService<TLinkData> parent);
    }
}
