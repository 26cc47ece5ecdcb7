/*
 * Wraps one IAnnotationSettings object as an item in the chart structure list. Visible, Editable
 * and Selected read and write the settings directly, and Text and IconType are worked out from the
 * settings' annotation Type on every read. The constructor subscribes to the settings'
 * PropertyChanged and OnDispose unsubscribes. While subscribed, changes to LineColor, IsVisible,
 * IsSelected and IsEditable are re-raised as IconColor, Visible, Selected and Editable
 * notifications. Finding the parent panel and deleting the annotation are both passed to the
 * manager given at construction.
 */
using System.Windows.Media;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.HorizontalLine;
using Castle.Core;
using JetBrains.Annotations;
using NLog;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartStructureControl.Items
{
    [Interceptor(typeof(AutoNotifyPropertyRealChangedInterceptor))]
    public abstract class AnnotationSettingsViewModel : ItemViewModel
    {
        #region Fields

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Holds the settings being shown, which are also the source of every property value; this
        /// class does not own them.
        /// </summary>
        private readonly IAnnotationSettings settings;
        /// <summary>
        /// Used for two things only: the parent panel lookup and deletion through
        /// IChartSettingsManager.
        /// </summary>
        private readonly ChartStructureControlViewModel manager;

        #endregion

        protected AnnotationSettingsViewModel(IAnnotationSettings settings, ChartStructureControlViewModel manager)
        {
            this.settings = settings;
            this.manager = manager;

            // Until OnDispose runs, this handler lets the settings object keep a reference to this
            // view model, so an undisposed item stays reachable for as long as its settings do.
            settings.PropertyChanged += OnSettingsPropertyChanged;
        }

        protected override void OnDispose()
        {
            settings.PropertyChanged -= OnSettingsPropertyChanged;
        }

        #region Implementation of ItemViewModel

        /// <summary>
        /// Worked out again on each read; OnSettingsPropertyChanged never raises a notification for
        /// Text.
        /// </summary>
        public override string Text
        {
            get { return GetText(settings); }
        }

        #endregion

        #region Public properties

        [NotNull]
        public PanelSettings ParentPanel
        {
            // The manager looks the panel up by this view model instance, not by its settings.
            get { return manager.GetPanelByAnnotation(this); }
        }

        public bool Visible
        {
            get { return settings.IsVisible; }
            set { settings.IsVisible = value; }
        }

        public bool Editable
        {
            get { return settings.IsEditable; }
            set { settings.IsEditable = value; }
        }

        public bool Selected
        {
            get { return settings.IsSelected; }
            set { settings.IsSelected = value; }
        }

        public override Color IconColor
        {
            get { return settings.LineColor; }
        }

        public override ItemIconType IconType
        {
            get { return GetIconType(settings); }
        }

        public override bool CanDelete
        {
            get { return true; }
        }

        public IAnnotationSettings Settings
        {
            get { return settings; }
        }

        #endregion

        /// <summary>
        /// The manager field is typed as the structure control view model, so it is cast to call
        /// DeleteAnnotation through the IChartSettingsManager interface.
        /// </summary>
        protected override void OnDeleteCommand()
        {
            ((IChartSettingsManager) manager).DeleteAnnotation(this);
        }

        /// <summary>
        /// Matches the exact runtime type with ==, so a subclass of one of these annotation types
        /// does not match; it falls through to Unknown and logs an error.
        /// </summary>
        private static ItemIconType GetIconType([NotNull] IAnnotationSettings settings)
        {
            var type = settings.Type;
            if (type == typeof(LineArrowAnnotation)) return ItemIconType.LineArrowAnnotation;
            if (type == typeof(LineAnnotation)) return ItemIconType.LineAnnotation;
            if (type == typeof(BoxAnnotation)) return ItemIconType.BoxAnnotation;
            if (type == typeof(CustomHorizontalLineAnnotation)) return ItemIconType.HorizontalLineAnnotation;

            logger.Error("Unsupported annotation type: {0}.", type.FullName);
            return ItemIconType.Unknown;
        }

        /// <summary>
        /// Uses the same exact-type chain as GetIconType. For an unmatched type it logs an error on
        /// every read of Text and returns the generic localized "Annotation" label.
        /// </summary>
        private static string GetText([NotNull] IAnnotationSettings settings)
        {
            var type = settings.Type;
            if (type == typeof(LineArrowAnnotation)) return Strings.T("Arrow");
            if (type == typeof(LineAnnotation)) return Strings.T("Line");
            if (type == typeof(BoxAnnotation)) return Strings.T("Box");
            if (type == typeof(CustomHorizontalLineAnnotation)) return Strings.T("Horizontal");

            logger.Error("Unsupported annotation type: {0}.", type.FullName);
            return Strings.T("Annotation");
        }

        /// <summary>
        /// Each branch raises one notification and returns. Any property name not listed here,
        /// including Type, raises nothing.
        /// </summary>
        private void OnSettingsPropertyChanged([NotNull] object sender, [NotNull] System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(settings.LineColor))
            {
                RaisePropertyChanged(() => IconColor);
                return;
            }
            if (e.PropertyName == nameof(settings.IsVisible))
            {
                RaisePropertyChanged(() => Visible);
                return;
            }
            if (e.PropertyName == nameof(settings.IsSelected))
            {
                RaisePropertyChanged(() => Selected);
                return;
            }
            if (e.PropertyName == nameof(settings.IsEditable))
            {
                RaisePropertyChanged(() => Editable);
                return;
            }
        }
    }
}
