/*
 * UI-side position annotation. Adding takes an IReadonlyPosition and updating takes a Position,
 * while removal and the lot-size refresh take no arguments and no view model.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Positions
{
    public interface IPositionsAnnotationBlockUi
    {
        void UpdateAnnotation(Position position);

        void UpdateAnnotationLotSize();

        // ReSharper disable once UnusedMember.Global
        void RemoveAnnotation();

        void AddAnnotation(IReadonlyPosition position);
    }
}
