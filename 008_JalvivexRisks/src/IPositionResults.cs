/*
 * Unrealized result of a position, with an overload taking an explicit level 1 quote, plus
 * structured unrealized values.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Risks
{
    public interface IPositionResults
    {
        double GetUnrealized(IReadonlyPosition pos);
        double GetUnrealized(IReadonlyPosition pos, Level1Quote level1Quote);
        PositionUnrealizedValues GetPositionUnrealizedValues(IReadonlyPosition pos);
    }
}
