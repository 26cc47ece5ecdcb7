/*
 * Declares a marker type that adds no members to ExecutionMarkerAnnotation and differs from it
 * only by type.
 */
namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Executions
{
  public class SellMarkerAnnotation : ExecutionMarkerAnnotation
  {
  }
}
