/*
 * Wraps a SciChart annotation in a view model whose state lives in AnnotationSettings. The
 * constructor builds a coordinate wrapper and an editability wrapper, then creates the annotation.
 * It binds the annotation's visibility, editability, canvas, coordinate mode and two corner points
 * to the settings or those wrappers, mostly two-way so chart edits flow back. The editability
 * wrapper's Selected event is raised again as this view model's Selected, and Dispose detaches
 * that handler and disposes both wrappers.
 */
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf.Converters;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Converters;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColorCollectionEditor;
using SciChart.Charting.Visuals.Annotations;
using System;
using System.Windows;
using System.Windows.Data;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated
{
  /// <summary>
  /// Event data carrying the annotation view model an event concerns.
  /// </summary>
  public class AnnotationEventArgs : EventArgs
  {
    private readonly IAnnotationViewModel annotation;

    public AnnotationEventArgs(IAnnotationViewModel annotation)
    {
      this.annotation = annotation;
    }

    public IAnnotationViewModel Annotation
    {
      get { return annotation; }
    }
  }

  public abstract class AbstractAnnotationViewModel<TAnnotation> : IAnnotationViewModelEx
    where TAnnotation : AnnotationBase, new()
  {
    protected static readonly StorableColorToSolidColorBrushConverter ColorToSolidColorBrushConverter = new StorableColorToSolidColorBrushConverter();
    private static readonly InverseBooleanConverter inverseBoolConverter = new InverseBooleanConverter();
    private static readonly AnnotationSurfaceConverter annotationSurfaceConverter = new AnnotationSurfaceConverter();
    private static readonly AnnotationCoordinatesConverter annotationCoordinatesConverter = new AnnotationCoordinatesConverter();

    private readonly AnnotationSettings annotationSettings;
    private readonly IPanelLayerContext context;
    private readonly AnnotationCoordinateValueWrapper coordinateWrapper;
    private readonly AnnotationIsEditableWrapper editableWrapper;
    private readonly TAnnotation annotation;

    /// <summary>
    /// The wrappers must exist before InitializeAnnotation because the bindings use them as
    /// sources. CreateAnnotation and SetUpAnnotation are virtual and run from here, so overrides
    /// execute before a derived constructor body and cannot rely on fields it sets.
    /// </summary>
    protected AbstractAnnotationViewModel(AnnotationSettings annotationSettings,
      IPanelCoordinateValueProvider coordinateValueProvider, IPanelLayerContext context)
    {
      this.annotationSettings = annotationSettings;
      this.context = context;
      this.coordinateWrapper = new AnnotationCoordinateValueWrapper(annotationSettings, coordinateValueProvider);
      this.editableWrapper = new AnnotationIsEditableWrapper(annotationSettings, context);
      editableWrapper.Selected += OnEditableWrapperSelected;
      annotation = InitializeAnnotation();
    }

    private void OnEditableWrapperSelected(object sender, EventArgs e)
    {
      OnSelected();
    }

    private TAnnotation InitializeAnnotation()
    {
      return SetUpAnnotation(CreateAnnotation());
    }

    protected virtual TAnnotation CreateAnnotation()
    {
      return new TAnnotation();
    }

    protected virtual TAnnotation SetUpAnnotation(TAnnotation annotation)
    {
      // IsVisible maps to IsHidden through an inverting converter: true in the settings shows the
      // annotation, and hiding it on the chart writes false back.
      annotation.SetBinding(AnnotationBase.IsHiddenProperty, new Binding
      {
        Source = annotationSettings,
        Path = new PropertyPath("IsVisible"),
        Mode = BindingMode.TwoWay,
        Converter = inverseBoolConverter
      });
      // Editability comes from the wrapper built from the settings and the panel context; no mode
      // is set, so the property's default binding mode applies.
      annotation.SetBinding(AnnotationBase.IsEditableProperty, new Binding
      {
        Source = editableWrapper,
        Path = new PropertyPath("AnnotationIsEditable")
      });
      annotation.SetBinding(AnnotationBase.AnnotationCanvasProperty, new Binding
      {
        Source = annotationSettings,
        Path = new PropertyPath("Surface"),
        Mode = BindingMode.TwoWay,
        Converter = annotationSurfaceConverter
      });
      annotation.SetBinding(AnnotationBase.CoordinateModeProperty, new Binding
      {
        Source = annotationSettings,
        Path = new PropertyPath("Coordinates"),
        Mode = BindingMode.TwoWay,
        Converter = annotationCoordinatesConverter
      });
      // The four corner values bind two-way to the coordinate wrapper, so moving the annotation on
      // the chart writes new values back to it.
      annotation.SetBinding(AnnotationBase.X1Property, new Binding
      {
        Source = coordinateWrapper,
        Path = new PropertyPath("X1"),
        Mode = BindingMode.TwoWay
      });
      annotation.SetBinding(AnnotationBase.Y1Property, new Binding
      {
        Source = coordinateWrapper,
        Path = new PropertyPath("Y1"),
        Mode = BindingMode.TwoWay
      });
      annotation.SetBinding(AnnotationBase.X2Property, new Binding
      {
        Source = coordinateWrapper,
        Path = new PropertyPath("X2"),
        Mode = BindingMode.TwoWay
      });
      annotation.SetBinding(AnnotationBase.Y2Property, new Binding
      {
        Source = coordinateWrapper,
        Path = new PropertyPath("Y2"),
        Mode = BindingMode.TwoWay
      });
      // Selection is bound only once the annotation has loaded, and is bound again on each later
      // Loaded event, which replaces the earlier binding; before the first load, selection is not
      // linked to the wrapper.
      annotation.Loaded += (sender, args) =>
      {
        annotation.SetBinding(AnnotationBase.IsSelectedProperty, new Binding
        {
          Source = editableWrapper,
          Path = new PropertyPath("AnnotationIsSelected"),
          Mode = BindingMode.TwoWay
        });
      };
      return annotation;
    }

    public IAnnotation Annotation
    {
      get { return annotation; }
    }

    protected AnnotationSettings AnnotationSettings
    {
      get { return annotationSettings; }
    }

    protected IPanelLayerContext Context
    {
      get { return context; }
    }

    public virtual void Dispose()
    {
      editableWrapper.Selected -= OnEditableWrapperSelected;
      coordinateWrapper.Dispose();
      editableWrapper.Dispose();
    }

    public event EventHandler Selected;

    /// <summary>
    /// Copying the handler to a local means an unsubscribe between the null check and the call
    /// cannot lead to invoking null.
    /// </summary>
    protected virtual void OnSelected()
    {
      EventHandler handler = Selected;
      handler?.Invoke(this, EventArgs.Empty);
    }
  }
}
