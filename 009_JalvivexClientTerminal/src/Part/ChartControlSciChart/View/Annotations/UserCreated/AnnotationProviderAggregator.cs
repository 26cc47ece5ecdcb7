/*
 * Holds registered annotation providers and acts as a single provider. Each query goes to the
 * first provider, in registration order, that accepts the settings or annotation type.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils;
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated
{
  public class AnnotationProviderAggregator : IAnnotationProviderAggregator
  {
    /// <summary>
    /// Order matters: when two providers accept the same input, the one registered first wins every
    /// lookup.
    /// </summary>
    private readonly List<IAnnotationProvider> providers = new List<IAnnotationProvider>();

    public void RegisterAnnotationProvider(IAnnotationProvider annotationProvider)
    {
      providers.Add(annotationProvider);
    }

    public bool SupportsSettings(IAnnotationSettings annotationSettings)
    {
      for (int i = 0; i < providers.Count; i++)
      {
        if (providers[i].SupportsSettings(annotationSettings))
          return true;
      }

      return false;
    }

    /// <summary>
    /// Uses the same SupportsSettings test as the method above, so a true answer there means this
    /// finds a provider; if none matches, it throws, naming the settings and their type.
    /// </summary>
    public IAnnotationViewModel GetAnnotation(IAnnotationSettings annotationSettings,
      IPanelCoordinateValueProvider coordinateValueProvider, IPanelLayerContext context)
    {
      for (int i = 0; i < providers.Count; i++)
      {
        IAnnotationProvider provider = providers[i];
        if (provider.SupportsSettings(annotationSettings))
          return provider.GetAnnotation(annotationSettings, coordinateValueProvider, context);
      }

      throw new InvalidOperationException("Couldn't find the appropriate provider for annotation settings " +
                                          annotationSettings + " (type: " + annotationSettings.GetType().Name + ")");
    }

    public bool SupportsAnnotation(Type annotationType)
    {
      for (int i = 0; i < providers.Count; i++)
      {
        if (providers[i].SupportsAnnotation(annotationType))
          return true;
      }

      return false;
    }

    /// <summary>
    /// The provider is chosen by SupportsAnnotation, not by settings; if no provider accepts the
    /// type, this throws, naming the type.
    /// </summary>
    public IAnnotationSettings CreateAnnotationSettings(Type annotationType)
    {
      for (int i = 0; i < providers.Count; i++)
      {
        IAnnotationProvider provider = providers[i];
        if (provider.SupportsAnnotation(annotationType))
          return provider.CreateAnnotationSettings(annotationType);
      }

      throw new InvalidOperationException(
        "Couldn't find the appropriate provider for annotation type " + annotationType.Name);
    }
  }
}
