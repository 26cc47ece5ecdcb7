/*
 * Disposable link data service whose parent link data service is set or replaced through
 * SetParent.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Linkage.Data
{
    public interface IChildLinkDataService : ILinkDataService, IDisposable
    {
        void SetParent(IParentLinkDataService newParentLinkDataService);
    }
}
