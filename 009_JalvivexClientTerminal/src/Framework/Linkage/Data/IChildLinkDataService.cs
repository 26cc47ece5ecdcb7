using System;
using IWindowId = Jalvivex.Common.Windows.WindowOuterId;

namespace Jalvivex.ClientTerminal.Framework.Linkage.Data
{
    public interface IChildLinkDataService : ILinkDataService, IDisposable
    {
        /// <summary>
        /// The parent can be swapped after construction through SetParent.
        /// </summary>
        void SetParent(IParentLinkDataService newParentLinkDataService);
    }
}
