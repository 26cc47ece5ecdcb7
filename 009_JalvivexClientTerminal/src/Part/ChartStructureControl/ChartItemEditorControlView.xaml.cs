/*
 * Builds the editor pane for whatever chart item is assigned to ItemViewModel. Assigning the
 * property runs the change callback, which clears the pane and, for a non-null item, runs every
 * filler whose predicate matches. The fillers cover bars, volumes and indicator series and four
 * annotation kinds, and each adds labeled editors bound to that item's settings object. The
 * binding helpers take each property name from a lambda expression and resolve it against an
 * explicit source. Color and combo editors also get one-way visibility bindings, so they appear
 * only for the display styles or surfaces they apply to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Wpf.App;
using Jalvivex.ClientTerminal.Framework.Wpf.Converters;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Volumes;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Xy;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Box;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.HorizontalLine;
using Jalvivex.ClientTerminal.Part.ChartStructureControl.Items;
using Jalvivex.ClientTerminal.Part.Settings.Pane;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors;
using Jalvivex.Config.Reader.Impl.Base;
using SciChart.Charting.Visuals.Annotations;
using static TicTacTec.TA.Library.Core;

namespace Jalvivex.ClientTerminal.Part.ChartStructureControl
{
    public partial class ChartItemEditorControlView
    {
        /// <summary>
        /// Default is null and every change goes through PropertyChangedCallback. WPF raises the
        /// callback only when the value actually changes, so assigning the same item instance again
        /// does not rebuild the pane.
        /// </summary>
        public static DependencyProperty ItemViewModelProperty =
            DependencyProperty.Register("ItemViewModel", typeof(ItemViewModel),
                typeof(ChartItemEditorControlView),
                new FrameworkPropertyMetadata(null, PropertyChangedCallback));

        /// <summary>
        /// Short labels shown by the enum editor of an indicator parameter, used only when that
        /// parameter's enum type is MAType.
        /// </summary>
        private static readonly Dictionary<object, string> maTypeNameMap = new Dictionary<object, string>
        {
            { MAType.Sma, "SMA" },
            { MAType.Ema, "EMA" },
            { MAType.Wma, "WMA" },
            { MAType.Dema, "DEMA" },
            { MAType.Tema, "TEMA" },
            { MAType.Trima, "TriMA" },
            { MAType.Kama, "KAMA" },
            { MAType.Mama, "MAMA" },
            { MAType.T3, "T3" }
        };

        /// <summary>
        /// Localized names for annotation surfaces. YAxis stays in the map even though the surface
        /// combo box leaves it out, because the value converter in CreateSurfaceEditor looks up the
        /// name of whatever surface is current, including YAxis.
        /// </summary>
        private static readonly Dictionary<AnnotationSurface, string> annotationSurfaceNameMap =
            new Dictionary<AnnotationSurface, string>
            {
                { AnnotationSurface.AboveChart, Strings.T("Above chart") },
                { AnnotationSurface.BelowChart, Strings.T("Below chart") },
                { AnnotationSurface.YAxis, Strings.T("Y Axis") }
            };

        /// <summary>
        /// Ordered predicate/filler pairs built in the constructor. Filling runs every pair whose
        /// predicate matches, in this order, so more than one filler can add editors for the same
        /// item.
        /// </summary>
        private readonly IEnumerable<EditorPanePredicatedFiller> fillers;

        public ChartItemEditorControlView()
        {
            InitializeComponent();

            // The collection initializer uses the two-argument Add overload of
            // EditorPanePredicatedFillerList, and each method group converts to the matching
            // delegate. AddIndicatorEditorPaneContent is an instance method because it calls the
            // instance method CreateSeriesSourceEditor.
            fillers = new EditorPanePredicatedFillerList
            {
                { IsSeriesOfType<IBarsSeriesSettings>, AddBarsEditorPaneContent },
                { IsSeriesOfType<IVolumesSeriesSettings>, AddVolumesEditorPaneContent },
                { IsSeriesOfType<IIndicatorSeriesSettings>, AddIndicatorEditorPaneContent },
                { IsAnnotationOfType<LineAnnotation>, AddLineAnnotationEditorPaneContent },
                { IsAnnotationOfType<LineArrowAnnotation>, AddLineArrowAnnotationEditorPaneContent },
                { IsAnnotationOfType<BoxAnnotation>, AddBoxAnnotationEditorPaneContent },
                { IsAnnotationOfType<CustomHorizontalLineAnnotation>, AddHorizontalLineAnnotationEditorPaneContent }
            };
        }

        private static bool IsSeriesOfType<T>(ItemViewModel item)
        {
            // The check uses 'is T', so a settings object that implements several of the listed
            // settings interfaces matches each of their fillers.
            return item is SeriesSettingsViewModel seriesViewModel && seriesViewModel.Settings is T;
        }

        private static bool IsAnnotationOfType<T>(ItemViewModel item)
        {
            // Compares Settings.Type for exact equality rather than checking the settings object's
            // own type, so an annotation type derived from T does not match.
            return item is AnnotationSettingsViewModel annotationViewModel && annotationViewModel.Settings.Type == typeof(T);
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (ChartItemEditorControlView)d;
            // The sender is always this control type, because the property is registered with
            // ChartItemEditorControlView as owner.
            editor.SetEditorPaneContent();
        }

        public ItemViewModel ItemViewModel
        {
            get => (ItemViewModel)GetValue(ItemViewModelProperty);
            set => SetValue(ItemViewModelProperty, value);
        }

        private void SetEditorPaneContent()
        {
            var paneControl = EditorPaneControl;
            var item = ItemViewModel;

            // Clearing happens before the null check. A null item therefore leaves an empty pane,
            // and switching items never stacks one item's editors on top of another's.
            paneControl.Clear();
            if (item == null) return;
            FillEditorPane(paneControl, item);
        }

        /// <summary>
        /// The pane is filled in two steps: first select with the predicate, then fill with the
        /// filler.
        /// </summary>
        private delegate bool ChartItemPredicate(ItemViewModel value);
        private delegate void EditorPaneFiller(IEditorPane pane, ItemViewModel value);

        /// <summary>
        /// Pairs one predicate with one filler so the selection step and the filling step can run
        /// separately.
        /// </summary>
        private class EditorPanePredicatedFiller
        {
            private readonly ChartItemPredicate predicate;
            private readonly EditorPaneFiller filler;

            public EditorPanePredicatedFiller(ChartItemPredicate predicate, EditorPaneFiller filler)
            {
                this.predicate = predicate;
                this.filler = filler;
            }

            public bool IsSuitable(ItemViewModel item)
            {
                return predicate(item);
            }

            public void FillEditorPane(IEditorPane pane, ItemViewModel item)
            {
                filler(pane, item);
            }
        }

        /// <summary>
        /// Its only purpose is the Add(predicate, filler) overload, which lets the constructor list
        /// the pairs as a two-value collection initializer.
        /// </summary>
        private class EditorPanePredicatedFillerList : List<EditorPanePredicatedFiller>
        {
            public void Add(ChartItemPredicate predicate, EditorPaneFiller filler)
            {
                Add(new EditorPanePredicatedFiller(predicate, filler));
            }
        }

        private void FillEditorPane(IEditorPane pane, ItemViewModel item)
        {
            // If no predicate matches, nothing is added, so the pane stays as it was left by the
            // Clear in SetEditorPaneContent.
            foreach (var editorPanePredicatedFiller in fillers.Where(f => f.IsSuitable(item)))
            {
                editorPanePredicatedFiller.FillEditorPane(pane, item);
            }
        }

        private static Binding CreateBinding<T>(object source, Expression<Func<T>> propertyExpression,
            BindingMode mode,
            IValueConverter converter = null,
            object converterParameter = null)
        {
            // The path comes from ReaderBase.GetPropertyName applied to the expression, and it is
            // resolved against Source rather than against the object captured in the lambda.
            // Callers must therefore pass as source the same object the expression reads from,
            // e.g. series with () => series.LineColor.
            var binding = new Binding(ReaderBase.GetPropertyName(propertyExpression))
            {
                Source = source,
                Mode = mode
            };

            // The converter and its parameter are set only when supplied; otherwise the Binding
            // keeps its defaults.
            if (converter != null)
            {
                binding.Converter = converter;
            }

            if (converterParameter != null)
            {
                binding.ConverterParameter = converterParameter;
            }

            return binding;
        }

        private static Binding CreateOneWayBinding<T>(object source, Expression<Func<T>> propertyExpression,
            IValueConverter converter = null,
            object converterParameter = null)
        {
            return CreateBinding(source, propertyExpression, BindingMode.OneWay, converter, converterParameter);
        }

        private static Binding CreateTwoWayBinding<T>(object source, Expression<Func<T>> propertyExpression,
            IValueConverter converter = null,
            object converterParameter = null)
        {
            return CreateBinding(source, propertyExpression, BindingMode.TwoWay, converter, converterParameter);
        }

        private static ColorEditor CreateColorEditor(string label, object source,
            Expression<Func<StorableColor>> valuePropertyExpression)
        {
            // Every color editor built here includes opacity.
            const bool useOpacity = true;
            var editor = new ColorEditor(label, useOpacity);
            var propertyName = ReaderBase.GetPropertyName(valuePropertyExpression);
            editor.SetValueBinding(source, propertyName);
            return editor;
        }

        private static ColorEditor CreateColorEditor<T>(string label, object source,
            Expression<Func<StorableColor>> valuePropertyExpression,
            Expression<Func<T>> visibilityPropertyExpression,
            params T[] matchingValues)
        {
            var editor = CreateColorEditor(label, source, valuePropertyExpression);

            // Matches the property's current value against the listed values with Equals on the
            // boxed values. The group holds this predicate converter first and
            // BooleanToVisibilityConverter second, so the bool result becomes a visibility. E.g.
            // DisplayStyle Bar against (Candle, Bar) gives true, so the editor is Visible;
            // Mountain gives false, so it is Collapsed.
            Func<object, object> predicate = obj => matchingValues.Any(t => Equals(obj, t));
            var converterGroup = new ValueConverterGroup();
            converterGroup.Converters.Add(new FunctionMappedConverter(predicate));
            converterGroup.Converters.Add(new System.Windows.Controls.BooleanToVisibilityConverter());
            editor.SetExtraBinding(UIElement.VisibilityProperty,
                CreateOneWayBinding(source, visibilityPropertyExpression, converterGroup));

            return editor;
        }

        private ComboBoxEditor CreateSeriesSourceEditor<T1, T2>(string label,
            object itemsSource, Expression<Func<T1>> itemsPropertyExpression,
            object valueSource, Expression<Func<T2>> valuePropertyExpression,
            IChartSettingsManager manager)
        {
            var editor = new ComboBoxEditor(label);
            // Shows the source selector only when there is a real choice. A null collection or a
            // Count of 0 or 1 gives Collapsed, and a Count of 2 or more gives Visible.
            var visibilityConverter = new FunctionMappedConverter(obj =>
            {
                var source = (ObservableCollection<object>)obj;
                return (source != null) && (source.Count > 1) ? Visibility.Visible : Visibility.Collapsed;
            });

            // On the way to the combo box a settings object is wrapped in its title view model for
            // display; on the way back the selected wrapper is unwrapped to its Settings.
            Func<object, object> convert = obj => SeriesSettingsTitleViewModel.GetInstance((ISeriesSettings)obj, manager);
            Func<object, object> convertBack = obj => ((SeriesSettingsTitleViewModel)obj).Settings;
            var converter = new FunctionMappedConverter(convert, convertBack);
            
            editor.SetExtraBinding(ComboBoxEditor.ItemsProperty, CreateOneWayBinding(itemsSource, itemsPropertyExpression));
            // Visibility is bound to the editor's own Items property, which the previous line
            // fills from itemsSource, so the editor hides and shows as the available sources
            // change.
            editor.SetExtraBinding(UIElement.VisibilityProperty, CreateOneWayBinding(editor, () => editor.Items, visibilityConverter));
            editor.SetValueBinding(CreateTwoWayBinding(valueSource, valuePropertyExpression, converter));

            return editor;
        }

        private static BoolEditor CreateBoolEditor<T>(string label, object source,
            Expression<Func<T>> propertyExpression, IValueConverter converter = null)
        {
            var editor = new BoolEditor(label);
            var valueBinding = CreateTwoWayBinding(source, propertyExpression, converter);
            editor.SetValueBinding(valueBinding);
            return editor;
        }

        private static ComboBoxEditor CreateSurfaceEditor<T>(string label, object source,
            Expression<Func<T>> propertyExpression)
        {
            // YAxis is left out of the choices, so the user can pick only Above chart or Below
            // chart. DisplayMemberPath shows the localized name from each pair.
            var editor = new ComboBoxEditor(label)
            {
                Items = new ObservableCollection<object>(annotationSurfaceNameMap.Where(
                        (KeyValuePair<AnnotationSurface, string> pair) => pair.Key != AnnotationSurface.YAxis)
                    .Cast<object>()),
                DisplayMemberPath =
                    nameof(KeyValuePair<object, string>.Value)
            };

            // Hides the whole editor when the annotation sits on YAxis, because that value has no
            // entry in Items.
            var visibilityConverter = new FunctionMappedConverter(obj =>
                (AnnotationSurface)obj != AnnotationSurface.YAxis ? Visibility.Visible : Visibility.Collapsed);
            // Converts a surface into a new pair holding the same key and the same name string
            // from the map. KeyValuePair compares field by field, so the new pair equals the
            // matching entry in Items. Converting back takes the Key.
            var converter = new FunctionMappedConverter(obj => new KeyValuePair<AnnotationSurface, string>(
                (AnnotationSurface)obj, annotationSurfaceNameMap[(AnnotationSurface)obj]),
                obj => ((KeyValuePair<AnnotationSurface, string>)obj).Key);

            editor.SetExtraBinding(UIElement.VisibilityProperty, CreateOneWayBinding(source, propertyExpression, visibilityConverter));
            editor.SetValueBinding(CreateTwoWayBinding(source, propertyExpression, converter));
            return editor;
        }

        /// <summary>
        /// The line and fill colors appear twice under different labels, e.g. "Line Up" and "Line"
        /// both edit LineColor. Their visibility lists do not overlap, so for any one DisplayStyle
        /// at most one label per property is visible. Fill editors show only for Candle, Mountain
        /// and DigitalMountain.
        /// </summary>
        private static void AddBarsEditorPaneContent(IEditorPane editorPane, ItemViewModel value)
        {
            var seriesItem = (SeriesSettingsViewModel)value;
            var series = (IBarsSeriesSettings)seriesItem.Settings;

            editorPane.AddEnumEditor(Strings.T("Style"), series, () => series.DisplayStyle);
            editorPane.AddEditor(
                CreateColorEditor(Strings.T("Line Up"), series, () => series.LineColor, () => series.DisplayStyle,
                    BarsDisplayStyle.Candle, BarsDisplayStyle.Bar), false);
            editorPane.AddEditor(CreateColorEditor(Strings.T("Fill Up"), series, () => series.FillColor,
                () => series.DisplayStyle, BarsDisplayStyle.Candle), false);
            editorPane.AddEditor(
                CreateColorEditor(Strings.T("Line Down"), series, () => series.DownLineColor, () => series.DisplayStyle,
                    BarsDisplayStyle.Candle, BarsDisplayStyle.Bar), false);
            editorPane.AddEditor(CreateColorEditor(Strings.T("Fill Down"), series, () => series.DownFillColor,
                () => series.DisplayStyle, BarsDisplayStyle.Candle), false);
            editorPane.AddEditor(
                CreateColorEditor(Strings.T("Line"), series, () => series.LineColor, () => series.DisplayStyle,
                    BarsDisplayStyle.Mountain, BarsDisplayStyle.Linear,
                    BarsDisplayStyle.DigitalMountain, BarsDisplayStyle.DigitalLine),
                false);
            editorPane.AddEditor(CreateColorEditor(Strings.T("Fill"), series, () => series.FillColor,
                () => series.DisplayStyle,
                BarsDisplayStyle.Mountain, BarsDisplayStyle.DigitalMountain), false);
            editorPane.AddDoubleUpDownEditor(Strings.T("Line thickness"), series, () => series.LineThickness, 1, 5, 1);
        }

        /// <summary>
        /// The line color editor is always visible. The fill color editor shows only for the five
        /// listed XyDisplayStyle values.
        /// </summary>
        private static void AddVolumesEditorPaneContent(IEditorPane editorPane, ItemViewModel value)
        {
            var seriesItem = (SeriesSettingsViewModel)value;
            var series = (IVolumesSeriesSettings)seriesItem.Settings;

            editorPane.AddEnumEditor(Strings.T("Style"), series, () => series.DisplayStyle);
            editorPane.AddEditor(CreateColorEditor(Strings.T("Line"), series, () => series.LineColor), false);
            editorPane.AddEditor(CreateColorEditor(Strings.T("Fill"), series,
                () => series.FillColor, () => series.DisplayStyle,
                XyDisplayStyle.Columns, XyDisplayStyle.Impulse, XyDisplayStyle.Mountain,
                XyDisplayStyle.DigitalMountain, XyDisplayStyle.Scatter), false);
            editorPane.AddDoubleUpDownEditor(Strings.T("Line thickness"), series, () => series.LineThickness, 1, 5, 1);

            editorPane.AddBoolEditor(Strings.T("Set same with bars color"), series, () => series.IsColorUnifiedWithBars);
        }

        /// <summary>
        /// The source selector and the parameter editors are added only when the source settings
        /// type is Indicator. The selector's value is bound to the ParentSettings of
        /// SourceSettings, not of the displayed settings.
        /// </summary>
        private void AddIndicatorEditorPaneContent(IEditorPane editorPane, ItemViewModel value)
        {
            var item = (SeriesSettingsViewModel)value;
            var settings = (IIndicatorSeriesSettings)item.Settings;

            if (item.SourceSettingsType == SeriesSettingsType.Indicator)
            {
                editorPane.AddEditor(CreateSeriesSourceEditor(Strings.T("Source"),
                    item, () => item.AvailableSources,
                    item.SourceSettings, () => ((IIndicatorSeriesSettings)item.SourceSettings).ParentSettings,
                    item.Manager), false);
            }

            editorPane.AddEnumEditor(Strings.T("Style"), settings, () => settings.DisplayStyle);
            editorPane.AddEditor(CreateColorEditor(Strings.T("Line"), settings, () => settings.LineColor), false);
            editorPane.AddEditor(CreateColorEditor(Strings.T("Fill"), settings,
                () => settings.FillColor, () => settings.DisplayStyle,
                XyDisplayStyle.Columns, XyDisplayStyle.Impulse, XyDisplayStyle.Mountain,
                XyDisplayStyle.DigitalMountain, XyDisplayStyle.Scatter), false);
            editorPane.AddDoubleUpDownEditor(Strings.T("Line thickness"), settings, () => settings.LineThickness, 1, 5, 1);

            if (item.SourceSettingsType == SeriesSettingsType.Indicator)
            {
                // One editor is added per parameter in metadata order. Each editor is bound
                // two-way to the IndicatorParameters of SourceSettings, and the parameter's Key is
                // passed as the converter parameter so the DictionaryConverter can target that
                // parameter's own entry.
                foreach (var paramData in item.SourceMetadata.Parameters)
                {
                    IBindableEditorItem editor = GetIndicatorParameterEditor(paramData);
                    var binding = CreateTwoWayBinding(item.SourceSettings, () => ((IIndicatorSeriesSettings)item.SourceSettings).IndicatorParameters, new DictionaryConverter(), paramData.Key);
                    editor.SetValueBinding(binding);
                    editorPane.AddEditor(editor, false);
                }
            }
        }

        /// <summary>
        /// Picks the editor from the constraint's runtime type: an int range gives an integer
        /// up/down editor, a double range gives a double up/down editor, and an enum gives an enum
        /// editor with MAType names overridden. Both up/down editors take their bounds from the
        /// constraint and get 1 as the last argument. Any other constraint throws
        /// InvalidOperationException, which stops the fill partway and leaves the pane with the
        /// editors added so far.
        /// </summary>
        private static IBindableEditorItem GetIndicatorParameterEditor(Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.ParameterMetadata paramData)
        {
            if (paramData.Constraint is Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Constraints.IntRangeParameterConstraint)
            {
                var constraint =
                    (Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Constraints.IntRangeParameterConstraint)
                    paramData.Constraint;
                return new IntegerUpDownEditor(paramData.DisplayName, constraint.MinValue,
                    constraint.MaxValue, 1);
            }
            if (paramData.Constraint is Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Constraints.DoubleRangeParameterConstraint)
            {
                var constraint =
                    (Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Constraints.DoubleRangeParameterConstraint)
                    paramData.Constraint;
                return new DoubleUpDownEditor(paramData.DisplayName, constraint.MinValue,
                    constraint.MaxValue, 1);
            }
            if (paramData.Constraint is Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Constraints.EnumParameterConstraint)
            {
                var constraint =
                    (Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Constraints.EnumParameterConstraint)
                    paramData.Constraint;
                var editor = new EnumEditor(paramData.DisplayName);
                if (constraint.EnumType == typeof(MAType))
                {
                    editor.OverrideValueDisplayNames(maTypeNameMap);
                }
                return editor;
            }
            throw new InvalidOperationException($"Unable create editor for param data {paramData}.");
        }

        /// <summary>
        /// Used unchanged by the line, line-arrow and horizontal-line fillers. Only the surface,
        /// line color, thickness and lock state are editable here.
        /// </summary>
        private static void AddSimpleAnnotationEditorPaneContent(IEditorPane editorPane, ItemViewModel value)
        {
            var annotationItem = (AnnotationSettingsViewModel)value;
            var settings = annotationItem.Settings;

            editorPane.AddEditor(
                CreateSurfaceEditor(Strings.T("Anchor"), settings, () => settings.Surface), false);
            editorPane.AddEditor(CreateColorEditor(Strings.T("Line"), settings, () => settings.LineColor), false);
            editorPane.AddDoubleUpDownEditor(Strings.T("Line thickness"), settings, () => settings.LineThickness, 1, 5,
                1);
            // The check box is shown as "Locked", so InverseBooleanConverter flips IsEditable:
            // checked means IsEditable is false.
            editorPane.AddEditor(CreateBoolEditor(Strings.T("Locked"), settings, () => settings.IsEditable,
                new InverseBooleanConverter()), false);
        }

        private static void AddLineAnnotationEditorPaneContent(IEditorPane editorPane, ItemViewModel value)
        {
            AddSimpleAnnotationEditorPaneContent(editorPane, value);
        }

        private static void AddLineArrowAnnotationEditorPaneContent(IEditorPane editorPane, ItemViewModel value)
        {
            AddSimpleAnnotationEditorPaneContent(editorPane, value);
        }

        /// <summary>
        /// Same layout as the simple annotation editor plus a fill color bound to BackgroundColor,
        /// so the settings must be cast to IBoxAnnotationSettings.
        /// </summary>
        private static void AddBoxAnnotationEditorPaneContent(IEditorPane editorPane, ItemViewModel value)
        {
            var annotationItem = (AnnotationSettingsViewModel)value;
            var settings = (IBoxAnnotationSettings)annotationItem.Settings;

            editorPane.AddEditor(
                CreateSurfaceEditor(Strings.T("Anchor"), settings, () => settings.Surface), false);
            editorPane.AddEditor(CreateColorEditor(Strings.T("Line"), settings, () => settings.LineColor), false);
            editorPane.AddEditor(CreateColorEditor(Strings.T("Fill"), settings, () => settings.BackgroundColor), false);
            editorPane.AddDoubleUpDownEditor(Strings.T("Line thickness"), settings, () => settings.LineThickness, 1, 5,
                1);
            editorPane.AddEditor(CreateBoolEditor(Strings.T("Locked"), settings, () => settings.IsEditable,
                new InverseBooleanConverter()), false);
        }

        private static void AddHorizontalLineAnnotationEditorPaneContent(IEditorPane editorPane, ItemViewModel value)
        {
            AddSimpleAnnotationEditorPaneContent(editorPane, value);
        }
    }
}
