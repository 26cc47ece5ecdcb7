using System;
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Converters
{
    /// <summary>
    /// A drawing can be edited only when its settings allow it and the chart is in Select mode;
    /// selecting it on the chart is written to its settings and raises Selected. Dispose must be
    /// called to detach from the settings and the panel context.
    /// </summary>
    public class AnnotationIsEditableWrapper : AutoNotifyBaseClass, IDisposable
    {
        private readonly IAnnotationSettings annotationSettings;
        private readonly IPanelLayerContext context;

        public AnnotationIsEditableWrapper(IAnnotationSettings annotationSettings, IPanelLayerContext context)
        {
            this.annotationSettings = annotationSettings;
            this.context = context;
            annotationSettings.PropertyChanged += OnPropertyChanged;
            context.PropertyChanged += OnPropertyChanged;
        }

        public bool AnnotationIsEditable => annotationSettings.IsEditable && context.MouseInteractionMode == ChartMouseInteractionMode.Select;

        public bool AnnotationIsSelected
        {
            get { return annotationSettings.IsSelected; }
            set
            {
                annotationSettings.IsSelected = value;
                if (value)
                    Selected?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler Selected;

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IAnnotationSettings.IsEditable) || e.PropertyName == nameof(IPanelLayerContext.MouseInteractionMode))
                RaisePropertyChanged(nameof(AnnotationIsEditable));
            else if (e.PropertyName == nameof(IAnnotationSettings.IsSelected))
                RaisePropertyChanged(nameof(AnnotationIsSelected));
        }

        public void Dispose()
        {
            annotationSettings.PropertyChanged -= OnPropertyChanged;
            context.PropertyChanged -= OnPropertyChanged;
        }
    }
}
