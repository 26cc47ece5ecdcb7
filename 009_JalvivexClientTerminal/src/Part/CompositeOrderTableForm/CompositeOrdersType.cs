/*
 * Order tab kinds, used by the OpenTab setting; AllOrders is 0, Executions 1 and OpenOrders 2.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.CompositeOrderTableForm
{
    public enum CompositeOrdersType
    {
        [UniversalDisplayName("All Orders")]
        AllOrders,

        [UniversalDisplayName] 
        Executions,

        [UniversalDisplayName("Open Orders")] 
        OpenOrders,
    }
}
