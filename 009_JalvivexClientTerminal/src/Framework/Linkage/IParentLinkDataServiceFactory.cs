/*
 * Factory that pairs Create with Destroy for parent link data services.
 */
using Jalvivex.ClientTerminal.Framework.Linkage.Data;

namespace Jalvivex.ClientTerminal.Framework.Linkage
{
    public interface IParentLinkDataServiceFactory
    {
        IParentLinkDataService Create();
        void Destroy(IParentLinkDataService parentDataService);
    }
}
