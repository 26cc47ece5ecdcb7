/*
 * Execution marker subtype created for buy executions; it adds no members.
 */
using System.Windows;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Executions
{
    public class BuyMarkerAnnotation: ExecutionMarkerAnnotation
    {

    }
}
