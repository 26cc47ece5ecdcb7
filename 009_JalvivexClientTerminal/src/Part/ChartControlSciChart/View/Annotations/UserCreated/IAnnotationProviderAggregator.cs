/*
 * An IAnnotationProvider that also accepts further providers through RegisterAnnotationProvider.
 */
namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated
{
    public interface IAnnotationProviderAggregator : IAnnotationProvider
    {
        void RegisterAnnotationProvider(IAnnotationProvider annotationProvider);
    }
}
