/*
 * Base for providers that pair one settings type and one annotation type with a view model type.
 * Each provider registers itself with the aggregator on construction. The aggregator then asks
 * SupportsSettings or SupportsAnnotation and calls GetAnnotation or CreateAnnotationSettings on
 * the first provider that matches.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils;
using SciChart.Charting.Visuals.Annotations;
using System;
using System.Windows;
using System.Windows.Media;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated
{
  public abstract class
    AbstractAnnotationProvider<TSettings, TAnnotation, TAnnotationViewModel> : IAnnotationProvider
    where TSettings : class, IAnnotationSettings, new()
    where TAnnotation : IAnnotation
    where TAnnotationViewModel : IAnnotationViewModel
  {
    private static readonly Type myAnnotationType = typeof(TAnnotation);

    /// <summary>
    /// Registration runs in the base constructor, before any derived constructor body, so the
    /// aggregator holds the provider before derived setup completes.
    /// </summary>
    protected AbstractAnnotationProvider(IAnnotationProviderAggregator aggregator)
    {
      aggregator.RegisterAnnotationProvider(this);
    }

    public bool SupportsSettings(IAnnotationSettings annotationSettings)
    {
      TSettings convertedSettings = annotationSettings as TSettings;
      if (convertedSettings == null)
        return false;

      return SupportsSettings(convertedSettings);
    }

    /// <summary>
    /// The default match requires the settings' Type to equal TAnnotation exactly; a subclass of
    /// TAnnotation does not match.
    /// </summary>
    protected virtual bool SupportsSettings(TSettings annotationSettings)
    {
      return SupportsAnnotation(annotationSettings.Type);
    }

    public IAnnotationViewModel GetAnnotation(IAnnotationSettings annotationSettings,
      IPanelCoordinateValueProvider coordinateValueProvider, IPanelLayerContext context)
    {
      TSettings settings = AssertSettings(annotationSettings);
      return GetAnnotation(settings, coordinateValueProvider, context);
    }

    protected virtual IAnnotationViewModel GetAnnotation(TSettings annotationSettings,
      IPanelCoordinateValueProvider coordinateValueProvider, IPanelLayerContext context)
    {
      // TAnnotationViewModel needs a public constructor taking settings, coordinate provider and
      // context in that order; otherwise Activator throws at runtime.
      return (IAnnotationViewModel) Activator.CreateInstance(typeof(TAnnotationViewModel),
        annotationSettings, coordinateValueProvider, context);
    }

    public virtual bool SupportsAnnotation(Type annotationType)
    {
      return myAnnotationType == annotationType;
    }

    /// <summary>
    /// SupportsAnnotation is not checked here. LineColor comes from the application resource
    /// ChartLineAnnotationForeground, which must be a SolidColorBrush or this throws. SetUpSettings
    /// then lets subclasses add their own defaults.
    /// </summary>
    public IAnnotationSettings CreateAnnotationSettings(Type annotationType)
    {
      TSettings settings = new TSettings
      {
        Type = annotationType,
        LineColor =
          ((SolidColorBrush) Application.Current.Resources["ChartLineAnnotationForeground"]).Color
      };
      SetUpSettings(settings);
      return settings;
    }

    protected virtual void SetUpSettings(TSettings annotationSettings)
    {
    }

    /// <summary>
    /// Null throws ArgumentNullException; settings of another type throw InvalidOperationException
    /// naming both types.
    /// </summary>
    protected static TSettings AssertSettings(IAnnotationSettings seriesSettings)
    {
      if (seriesSettings == null)
        throw new ArgumentNullException(nameof(seriesSettings));
      var settings = seriesSettings as TSettings;
      if (settings == null)
        throw new InvalidOperationException("Only settings of type " + typeof(TSettings).Name +
                                            " supported, but instead got " + seriesSettings.GetType().Name);
      return settings;
    }
  }
}
