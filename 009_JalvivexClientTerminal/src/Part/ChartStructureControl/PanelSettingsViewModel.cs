/*
 * Holds one PanelSettings object together with observable lists of the panel's series and
 * annotation view models. It also offers a CompositeCollection that presents both lists as one
 * sequence for binding. The lists start empty and this class never fills them.
 */
using System.Collections.ObjectModel;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartStructureControl.Items;
using Castle.Core;
using JetBrains.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartStructureControl
{
    [Interceptor(typeof(AutoNotifyPropertyRealChangedInterceptor))]
    public abstract class PanelSettingsViewModel : AutoNotifyBaseClass
    {
        #region Fields

        private readonly PanelSettings settings;

        private readonly ObservableCollection<SeriesSettingsViewModel> series =
            new ObservableCollection<SeriesSettingsViewModel>();

        private readonly ObservableCollection<AnnotationSettingsViewModel> annotations =
            new ObservableCollection<AnnotationSettingsViewModel>();

        /// <summary>
        /// Lets a single bound control list series and annotations together.
        /// </summary>
        private readonly CompositeCollection items = new CompositeCollection();

        #endregion

        protected PanelSettingsViewModel([JetBrains.Annotations.NotNull] PanelSettings settings)
        {
            this.settings = settings;

            // The containers are added in this order, so series items come before annotation items
            // in Items.
            items.Add(new CollectionContainer { Collection = series });
            items.Add(new CollectionContainer { Collection = annotations });
        }

        #region Public properties

        [NotNull]
        public virtual PanelSettings Settings
        {
            get { return settings; }
        }

        [NotNull]
        public virtual ObservableCollection<SeriesSettingsViewModel> Series
        {
            get { return series; }
        }

        [NotNull]
        public virtual ObservableCollection<AnnotationSettingsViewModel> Annotations
        {
            get { return annotations; }
        }

        [NotNull]
        public virtual CompositeCollection Items
        {
            get { return items; }
        }

        /// <summary>
        /// A plain auto-property kept virtual, like the others, so the class's interceptor can
        /// apply to it.
        /// </summary>
        public virtual bool Selected { get; set; }

        #endregion
    }
}
