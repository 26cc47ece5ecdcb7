/*
 * Single-method contract for handling a PositionDeltas value passed in by a caller.
 */
namespace Jalvivex.Risks.TraderState
{
    public interface IPositionDeltaConsumer
    {
        void Handle(PositionDeltas delta);
    }
}
