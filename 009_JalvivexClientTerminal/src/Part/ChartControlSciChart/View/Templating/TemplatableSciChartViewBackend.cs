/*
 * Keeps a set of WPF dependency properties on the chart view in step with the SciChartViewModel
 * held by the base class, so that templates can bind to them. The constructor copies an initial
 * snapshot and subscribes to PropertyChanged, after which the view model's changes are copied into
 * the dependency properties on the UI thread. Writable properties with change callbacks push user
 * or binding changes back to the view model through PortBack. Each callback writes only when the
 * value differs, so a change that came from the view model ends its round trip without being set
 * again. The class also remembers the mouse mode that was active before annotation mode, so that
 * mode can be restored.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Linq.Expressions;
using System.Windows;

using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Models;

using Jalvivex.Common.Utils;

using SciChart.Charting.Common.Databinding;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Data.Model;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Templating
{
    public abstract class TemplatableSciChartViewBackend : SciChartView
    {
        public DataTemplate ChartPanelTemplate
        {
            get { return (DataTemplate)GetValue(ChartPanelTemplateProperty); }
            set { SetValue(ChartPanelTemplateProperty, value); }
        }

        /// <summary>
        /// This is a plain template holder that the view model never syncs.
        /// </summary>
        public static readonly DependencyProperty ChartPanelTemplateProperty =
            DependencyProperty.Register("ChartPanelTemplate", typeof(DataTemplate), typeof(TemplatableSciChartViewBackend),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Read-only properties here follow one pattern: a protected key lets this class and
        /// subclasses set the value, while the public property allows only reading and binding.
        /// </summary>
        protected static readonly DependencyPropertyKey IsInitializingPropertyKey
            = DependencyProperty.RegisterReadOnly("IsInitializing", typeof(bool), typeof(TemplatableSciChartViewBackend),
                                                  new PropertyMetadata(false));

        public static readonly DependencyProperty IsInitializingProperty = IsInitializingPropertyKey.DependencyProperty;

        protected static readonly DependencyPropertyKey IsOverviewShownPropertyKey
            = DependencyProperty.RegisterReadOnly("IsOverviewShown", typeof(bool), typeof(TemplatableSciChartViewBackend),
                                                  new PropertyMetadata(false));

        public static readonly DependencyProperty IsOverviewShownProperty = IsOverviewShownPropertyKey.DependencyProperty;

        protected static readonly DependencyPropertyKey HasErrorPropertyKey =
            DependencyProperty.RegisterReadOnly("HasError", typeof(bool), typeof(TemplatableSciChartViewBackend),
                                                new PropertyMetadata(false));

        public static readonly DependencyProperty HasErrorProperty = HasErrorPropertyKey.DependencyProperty;

        protected static readonly DependencyPropertyKey ShowsChartPropertyKey =
            DependencyProperty.RegisterReadOnly("ShowsChart", typeof(bool), typeof(TemplatableSciChartViewBackend),
                                                new PropertyMetadata(false));

        public static readonly DependencyProperty ShowsChartProperty = ShowsChartPropertyKey.DependencyProperty;

        #region SharedXVisibleRange dependency property

        /// <summary>
        /// This is two-way: the view model's changes arrive through OnViewModelPropertyChanged, and
        /// local or bound changes go back through SharedXVisibleRangePropertyChangedCallback.
        /// </summary>
        public static readonly DependencyProperty SharedXVisibleRangeProperty =
            DependencyProperty.Register("SharedXVisibleRange", typeof(IRange), typeof(TemplatableSciChartViewBackend),
            new PropertyMetadata(null, SharedXVisibleRangePropertyChangedCallback));

        protected static readonly DependencyPropertyKey OverviewPanelPropertyKey =
            DependencyProperty.RegisterReadOnly("OverviewPanel", typeof(ISciChartSurface),
            typeof(TemplatableSciChartViewBackend), new PropertyMetadata(null));

        public static readonly DependencyProperty OverviewPanelProperty = OverviewPanelPropertyKey.DependencyProperty;

        protected static readonly DependencyPropertyKey OverviewSeriesPropertyKey =
            DependencyProperty.RegisterReadOnly("OverviewSeries", typeof(IDataSeries),
            typeof(TemplatableSciChartViewBackend), new PropertyMetadata(null));

        public static readonly DependencyProperty OverviewSeriesProperty = OverviewSeriesPropertyKey.DependencyProperty;

        /// <summary>
        /// This exposes the view model as a dependency property so that template bindings can reach
        /// it; it is set once in the constructor.
        /// </summary>
        protected static readonly DependencyPropertyKey ViewModelDpPropertyKey =
            DependencyProperty.RegisterReadOnly("ViewModelDp", typeof(SciChartViewModel),
            typeof(TemplatableSciChartViewBackend), new PropertyMetadata(null));

        public static readonly DependencyProperty ViewModelDpProperty = ViewModelDpPropertyKey.DependencyProperty;

        public static readonly DependencyProperty AnnotationTypeProperty = DependencyProperty.Register("AnnotationType",
            typeof(Type), typeof(TemplatableSciChartViewBackend),
            new PropertyMetadata(null, OnAnnotationTypeChanged));

        public static readonly DependencyProperty ChartOverviewTogglerHeightProperty = DependencyProperty.Register("ChartOverviewTogglerHeight",
            typeof(double), typeof(TemplatableSciChartViewBackend),
            new PropertyMetadata(0d, OnChartOverviewTogglerHeightChanged));

        /// <summary>
        /// The default is Zoom. Its change callback also records the mode that was active before
        /// annotation mode.
        /// </summary>
        public static readonly DependencyProperty MouseInteractionModeProperty =
            DependencyProperty.Register("MouseInteractionMode",
                typeof(ChartMouseInteractionMode), typeof(TemplatableSciChartViewBackend),
                new PropertyMetadata(ChartMouseInteractionMode.Zoom, OnMouseInteractionModeChanged));

        protected static readonly DependencyPropertyKey MousePointPropertyKey =
            DependencyProperty.RegisterReadOnly("MousePoint", typeof(Point?), typeof(TemplatableSciChartViewBackend),
                                                new PropertyMetadata(null));

        public static readonly DependencyProperty MousePointProperty = MousePointPropertyKey.DependencyProperty;

        protected static readonly DependencyPropertyKey PanelUnderMousePropertyKey =
            DependencyProperty.RegisterReadOnly("PanelUnderMouse", typeof(ChartPanelViewModel), typeof(TemplatableSciChartViewBackend),
                                                new PropertyMetadata(null));

        public static readonly DependencyProperty PanelUnderMouseProperty = PanelUnderMousePropertyKey.DependencyProperty;

        protected static readonly DependencyPropertyKey MouseTooltipDataPropertyKey =
            DependencyProperty.RegisterReadOnly("MouseTooltipData", typeof(ObservableCollection<PanelSelectedValues>),
				                                typeof(TemplatableSciChartViewBackend), new PropertyMetadata(null));

        public static readonly DependencyProperty MouseTooltipDataProperty = MouseTooltipDataPropertyKey.DependencyProperty;

        public static readonly DependencyProperty ShowToolboxProperty = DependencyProperty.Register(nameof(ShowToolbox),
            typeof(bool), typeof(TemplatableSciChartViewBackend),
            new PropertyMetadata(true, OnShowToolboxChanged));

        /// <summary>
        /// Unlike ShowToolbox, this has no change callback and no view model counterpart, so it is
        /// purely a view-side setting.
        /// </summary>
        public static readonly DependencyProperty ShowToolboxOverrideProperty = DependencyProperty.Register(nameof(ShowToolboxOverride),
            typeof(bool), typeof(TemplatableSciChartViewBackend),
            new PropertyMetadata(true));

        #endregion

        /// <summary>
        /// Only some properties are copied here. AnnotationType, ChartOverviewTogglerHeight,
        /// MouseInteractionMode, MousePoint, PanelUnderMouse, MouseTooltipData and ShowToolbox keep
        /// their dependency property defaults until the view model raises a change for them.
        /// </summary>
        protected TemplatableSciChartViewBackend()
        {
	        ViewModelDp = ViewModel;
            this.IsInitializing = ViewModel.IsInitializing;
            this.IsOverviewShown = ViewModel.IsOverviewShown;
            // Setting SharedXVisibleRange fires its callback, which writes the same range
            // reference back to the view model and therefore does nothing.
            this.SharedXVisibleRange = ViewModel.SharedXVisibleRange;
            this.OverviewPanel = ViewModel.OverviewPanel;
            this.OverviewSeries = ViewModel.OverviewSeries;
            this.HasError = ViewModel.HasError;
            this.ShowsChart = ViewModel.ShowsChart;
            // The subscription comes after the snapshot, so events raised from now on update
            // values that are already filled in.
            ViewModel.PropertyChanged += this.OnViewModelPropertyChanged;
        }

        /// <summary>
        /// The view model may raise PropertyChanged on any thread. Off the UI thread the same
        /// handler is queued through BeginInvoke and runs again on the dispatcher, because
        /// dependency properties may only be set there.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action<object, PropertyChangedEventArgs>(this.OnViewModelPropertyChanged),
                                            sender, e);
                return;
            }
            // A NullReferenceException thrown while copying is swallowed, so that single update is
            // dropped without affecting the view model.
            try
            {
                // Property names not listed here, including an empty or null name, are ignored.
                switch (e.PropertyName)
                {
                    case nameof(SciChartViewModel.IsInitializing):
                        this.IsInitializing = ViewModel.IsInitializing;
                        break;
                    // When the ranges are equal, the break inside this block leaves the switch.
                    // Otherwise control drops out of the block into the assignment below, so an
                    // equal but distinct range object does not replace the view's current one.
                    case nameof(SciChartViewModel.SharedXVisibleRange):
                    {
                        if (object.Equals(ViewModel.SharedXVisibleRange, this.SharedXVisibleRange))
                        {
                            break;
                        }
                    }
                        this.SharedXVisibleRange = ViewModel.SharedXVisibleRange;
                        break;
                    case nameof(SciChartViewModel.OverviewPanel):
                        this.OverviewPanel = ViewModel.OverviewPanel;
                        break;
                    case nameof(SciChartViewModel.OverviewSeries):
                        this.OverviewSeries = ViewModel.OverviewSeries;
                        break;
                    case nameof(SciChartViewModel.HasError):
                        this.HasError = ViewModel.HasError;
                        break;
                    case nameof(SciChartViewModel.AnnotationType):
                        this.AnnotationType = ViewModel.AnnotationType;
                        break;
                    case nameof(SciChartViewModel.ChartOverviewTogglerHeight):
                        this.ChartOverviewTogglerHeight = ViewModel.ChartOverviewTogglerHeight;
                        break;
                    case nameof(SciChartViewModel.MouseInteractionMode):
                        this.MouseInteractionMode = ViewModel.MouseInteractionMode;
                        break;
                    case nameof(SciChartViewModel.ShowsChart):
                        this.ShowsChart = ViewModel.ShowsChart;
                        break;
                    case nameof(SciChartViewModel.MousePoint):
                        this.MousePoint = ViewModel.MousePoint;
                        break;
                    case nameof(SciChartViewModel.PanelUnderMouse):
                        this.PanelUnderMouse = ViewModel.PanelUnderMouse;
                        break;
                    case nameof(SciChartViewModel.MouseTooltipData):
                        this.MouseTooltipData = ViewModel.MouseTooltipData;
                        break;
                    case nameof(SciChartViewModel.ShowToolbox):
                        this.ShowToolbox = ViewModel.ShowToolbox;
                        break;
                    case nameof(SciChartViewModel.IsOverviewShown):
                        this.IsOverviewShown = ViewModel.IsOverviewShown;
                        break;
                }
            }
            catch (NullReferenceException)
            {
            }
        }

        /// <summary>
        /// The setter uses the protected key, so outside code can only read or bind this property.
        /// </summary>
        public bool IsInitializing
        {
            get { return (bool)GetValue(IsInitializingProperty); }
            protected set { SetValue(IsInitializingPropertyKey, value); }
        }

        public bool IsOverviewShown
        {
            get { return (bool)GetValue(IsOverviewShownProperty); }
            protected set { SetValue(IsOverviewShownPropertyKey, value); }
        }

        public bool HasError
        {
            get { return (bool)GetValue(HasErrorProperty); }
            protected set { SetValue(HasErrorPropertyKey, value); }
        }

        public bool ShowsChart
        {
            get { return (bool)GetValue(ShowsChartProperty); }
            protected set { SetValue(ShowsChartPropertyKey, value); }
        }

        public Type AnnotationType
        {
            get { return (Type)GetValue(AnnotationTypeProperty); }
            set { SetValue(AnnotationTypeProperty, value); }
        }

        public double ChartOverviewTogglerHeight
        {
            get { return (double)GetValue(ChartOverviewTogglerHeightProperty); }
            set { SetValue(ChartOverviewTogglerHeightProperty, value); }
        }

        public bool ShowToolbox
        {
            get { return (bool)GetValue(ShowToolboxProperty); }
            set { SetValue(ShowToolboxProperty, value); }
        }

        public bool ShowToolboxOverride
        {
            get { return (bool)GetValue(ShowToolboxOverrideProperty); }
            set { SetValue(ShowToolboxOverrideProperty, value); }
        }

        public Point? MousePoint
        {
            get { return (Point?)GetValue(MousePointProperty); }
            protected set { SetValue(MousePointPropertyKey, value); }
        }

        public ChartMouseInteractionMode MouseInteractionMode
        {
            get { return (ChartMouseInteractionMode)GetValue(MouseInteractionModeProperty); }
            set { SetValue(MouseInteractionModeProperty, value); }
        }

        public ChartPanelViewModel PanelUnderMouse
        {
            get { return (ChartPanelViewModel)GetValue(PanelUnderMouseProperty); }
            protected set { SetValue(PanelUnderMousePropertyKey, value); }
        }

        public ObservableCollection<PanelSelectedValues> MouseTooltipData
        {
            get { return (ObservableCollection<PanelSelectedValues>)GetValue(MouseTooltipDataProperty); }
            protected set { SetValue(MouseTooltipDataPropertyKey, value); }
        }

        /// <summary>
        /// This is the shared write-back path for the change callbacks. It throws
        /// ArgumentNullException for a null sender and InvalidOperationException for any sender of
        /// another type. It then casts NewValue to TValue and hands it, with the sender's view
        /// model, to the assign delegate, which decides whether to write.
        /// </summary>
        private static void PortBack<TValue>(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs,
            Action<SciChartViewModel, TValue> assign)
        {
            if (dependencyObject == null)
            {
                throw new ArgumentNullException(nameof(dependencyObject));
            }
            var templatableSciChartViewBackend = dependencyObject as TemplatableSciChartViewBackend;
            if (templatableSciChartViewBackend == null)
            {
                throw new InvalidOperationException("Sender is " + dependencyObject.GetType().Name +
                                                    ", but we support only " + typeof(TemplatableSciChartViewBackend).Name +
                                                    ", can't port range back to the view model.");
            }
            assign(templatableSciChartViewBackend.ViewModel, (TValue)dependencyPropertyChangedEventArgs.NewValue);
        }

        /// <summary>
        /// The round trip ends here: when the view model raised the change, vm.SharedXVisibleRange
        /// already holds the same reference, so nothing is written.
        /// </summary>
        private static void SharedXVisibleRangePropertyChangedCallback(DependencyObject dependencyObject,
                                                                       DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            PortBack(dependencyObject, dependencyPropertyChangedEventArgs,
                     (SciChartViewModel vm, IRange v) =>
                     {
                         // The != on the interface type compares references, unlike the
                         // object.Equals check in OnViewModelPropertyChanged, so any new range
                         // object is written to the view model.
                         if (vm.SharedXVisibleRange != v)
                         {
                             vm.SharedXVisibleRange = v;
                         }
                     });
        }

        private static void OnAnnotationTypeChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            PortBack(dependencyObject, dependencyPropertyChangedEventArgs,
                     (SciChartViewModel vm, Type v) =>
                     {
                         if (!object.Equals(vm.AnnotationType, v))
			             {
				             vm.AnnotationType = v;
			             }
                     });
        }

        private static void OnChartOverviewTogglerHeightChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            PortBack(dependencyObject, dependencyPropertyChangedEventArgs,
                     (SciChartViewModel vm, double v) =>
                     {
                         // object.Equals compares the boxed doubles by value, so setting the same
                         // height again does not write to the view model.
                         if (!object.Equals(vm.ChartOverviewTogglerHeight, v))
            {
                vm.ChartOverviewTogglerHeight = v;
            }
                     });
        }

        private static void OnShowToolboxChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            PortBack(dependencyObject, dependencyPropertyChangedEventArgs,
                     (SciChartViewModel vm, bool v) =>
                     {
                         if (!object.Equals(vm.ShowToolbox, v))
                         {
                             vm.ShowToolbox = v;
                         }
                     });
        }

        /// <summary>
        /// This holds the mode that was active just before the view entered Annotation mode. Until
        /// that first happens it holds the enum's default value.
        /// </summary>
        private ChartMouseInteractionMode previousMouseInteractionMode;

        public ChartMouseInteractionMode PreviousMouseInteractionMode
        {
            get { return previousMouseInteractionMode; }
        }

        /// <summary>
        /// This returns false and changes nothing unless the view is in Annotation mode. Otherwise
        /// it restores the remembered mode and clears AnnotationType, and both changes flow to the
        /// view model through their callbacks.
        /// </summary>
        public bool ActivatePreviousMouseInteractionMode()
        {
            if (MouseInteractionMode != ChartMouseInteractionMode.Annotation)
            {
                return false;
            }

            MouseInteractionMode = previousMouseInteractionMode;
            // Clearing AnnotationType ports null back to the view model through
            // OnAnnotationTypeChanged.
            AnnotationType = null;

            return true;
        }

        private static void OnMouseInteractionModeChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Only a move into Annotation from another mode is recorded. For example, going Zoom,
            // then Annotation, then Annotation again keeps Zoom as the previous mode, so a
            // repeated entry does not overwrite it with Annotation.
            if ((ChartMouseInteractionMode)dependencyPropertyChangedEventArgs.NewValue == ChartMouseInteractionMode.Annotation)
            {
                var oldMouseInteractionMode = (ChartMouseInteractionMode)dependencyPropertyChangedEventArgs.OldValue;
                if (oldMouseInteractionMode != ChartMouseInteractionMode.Annotation)
                {
                    ((TemplatableSciChartViewBackend)dependencyObject).previousMouseInteractionMode = oldMouseInteractionMode;
                }
            }

            // The mode is ported back after the previous mode is stored, whichever direction the
            // change came from.
            PortBack(dependencyObject, dependencyPropertyChangedEventArgs,
                (SciChartViewModel vm, ChartMouseInteractionMode v) =>
                {
                    if (!object.Equals(vm.MouseInteractionMode, v))
                    {
                        vm.MouseInteractionMode = v;
                    }
                });
        }

        #region Overview properties

        /// <summary>
        /// The type converter lets a range be given as a string in XAML.
        /// </summary>
        [TypeConverter(typeof(StringToDoubleRangeTypeConverter))]
        public IRange SharedXVisibleRange
        {
            get { return (IRange)GetValue(SharedXVisibleRangeProperty); }
            set { SetValue(SharedXVisibleRangeProperty, value); }
        }

        public ISciChartSurface OverviewPanel
        {
            get { return (ISciChartSurface)GetValue(OverviewPanelProperty); }
            protected set { SetValue(OverviewPanelPropertyKey, value); }
        }

        public IDataSeries OverviewSeries
        {
            get { return (IDataSeries)GetValue(OverviewSeriesProperty); }
            protected set { SetValue(OverviewSeriesPropertyKey, value); }
        }

        /// <summary>
        /// This is assigned from ViewModel in the constructor and is not updated if the view model
        /// is later replaced.
        /// </summary>
        public SciChartViewModel ViewModelDp
        {
            get { return (SciChartViewModel)GetValue(ViewModelDpProperty); }
            protected set { SetValue(ViewModelDpPropertyKey, value); }
        }

        #endregion
    }
}
