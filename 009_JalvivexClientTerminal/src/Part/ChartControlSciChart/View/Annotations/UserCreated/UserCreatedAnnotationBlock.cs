/*
 * Keeps the panel's annotation view models in step with the settings collection stored in
 * PanelSettings.Annotations under the chart's current ticker. A change of ticker or of the
 * Annotations property makes the background side fetch or create that ticker's collection and
 * resubscribe to it, then the UI side rebuilds every view model. Later adds, removes and moves in
 * the collection are mirrored one by one at the same indices. Calls reach the two sides through
 * resolvers set up with the UI dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Settings.Utils;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Block;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils;
using Jalvivex.Common.Utils.Extensions;
using Castle.Core.Internal;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated
{
	public class UserCreatedAnnotationBlock : ZIndexMaintainingAnnotationBlock, IAnnotationCreator, IDisposable, IUserCreatedAnnotationBlockUI, IUserCreatedAnnotationBlockBg
	{
		private readonly PanelSettings settings;
		
		private readonly IAnnotationProvider annotationProvider;
		
		private readonly IPanelCoordinateValueProvider coordinateValueProvider;
		
		private readonly IPanelLayerContext context;
		
		private readonly IDisposable contextResolverHandle;
		
		private readonly IDispatcherProvider uiDispatcher;

		private readonly IUserCreatedAnnotationBlockUI uiResolver;

		private readonly IUserCreatedAnnotationBlockBg backgroundResolver;

		/// <summary>
		/// Routes add, remove and move notifications of the current ticker's collection to the UI
		/// side; it is replaced on each resubscription and disposed with the block.
		/// </summary>
		private DelegateCollectionSubscriptionHelper<IAnnotationSettings> settingsSubscription;

		/// <summary>
		/// Held across a chart settings save, from Saving to Saved, and around each lookup of a
		/// ticker's collection.
		/// </summary>
		private readonly object annotationsCollectionLocker = new object();

		protected UserCreatedAnnotationBlock(IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker, IDispatcherProvider uiDispatcher, PanelSettings settings, IAnnotationProvider annotationProvider, IPanelCoordinateValueProvider coordinateValueProvider, IPanelLayerContext context, int zIndexOffset) : base(zIndexOffset)
		{
			// Resolvers are set up first, since the initial UpdateAnnotations call below already
			// goes through them.
			contextResolverHandle = ContextResolutionUtil.SetupContextResolution<UserCreatedAnnotationBlock, IUserCreatedAnnotationBlockUI, IUserCreatedAnnotationBlockBg>(uiDispatcher, this, uiContextChecker, backgroundContextChecker, out uiResolver, out backgroundResolver);
			this.uiDispatcher = uiDispatcher;
			this.settings = settings;
			this.annotationProvider = annotationProvider;
			this.coordinateValueProvider = coordinateValueProvider;
			this.context = context;
			this.context.ChartSettings.PropertyChanged += OnChartSettingsPropertyChanged;
			this.context.ChartSettings.Saving += OnChartSettingsSaving;
			this.context.ChartSettings.Saved += OnChartSettingsSaved;
			settings.PropertyChanged += OnPanelSettingsPropertyChanged;
			if (!string.IsNullOrEmpty(CurrentTicker))
			{
				UpdateAnnotations();
			}
		}

		public void Dispose()
		{
			context.ChartSettings.Saving -= OnChartSettingsSaving;
			context.ChartSettings.Saved -= OnChartSettingsSaved;
			context.ChartSettings.PropertyChanged -= OnChartSettingsPropertyChanged;
			settings.PropertyChanged -= OnPanelSettingsPropertyChanged;
			if (settingsSubscription != null)
			{
				settingsSubscription.Dispose();
				settingsSubscription = null;
			}
			// Handlers and the subscription are removed before clearing, so no notification
			// rebuilds items while they are being torn down.
			uiResolver.ClearAnnotations();
			contextResolverHandle.Dispose();
		}

		public static UserCreatedAnnotationBlock Create(IDispatcherProvider uiDispatcher, PanelSettings settings, IAnnotationProvider annotationProvider, IPanelCoordinateValueProvider coordinateValueProvider, IPanelLayerContext context, int zIndexOffset)
		{
			return ContextCheckingProxyCreator.Instance.Create<UserCreatedAnnotationBlock, IUserCreatedAnnotationBlockUI, IUserCreatedAnnotationBlockBg>(uiDispatcher, settings, annotationProvider, coordinateValueProvider, context, zIndexOffset);
		}

		private string CurrentTicker
		{
			get
			{
				return context.ChartSettings.Ticker;
			}
		}

		private void OnChartSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Ticker")
			{
				UpdateAnnotations();
			}
		}

		private void OnChartSettingsSaving(object sender, EventArgs e)
		{
			// Monitor requires Exit on the thread that called Enter, so Saved must be raised on
			// the same thread as Saving or the exit throws.
			Monitor.Enter(annotationsCollectionLocker);
		}
		
		private void OnChartSettingsSaved(object sender, EventArgs e)
		{
			Monitor.Exit(annotationsCollectionLocker);
		}

		private void OnPanelSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Annotations")
			{
				UpdateAnnotations();
			}
		}

		/// <summary>
		/// Disposes the view model when it is disposable and detaches the selection handler, so a
		/// discarded view model no longer raises AnnotationSelected here.
		/// </summary>
		private void DeinitAnnotationViewModel(IAnnotationViewModel annotationViewModel)
		{
			IDisposable disposable = annotationViewModel as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
			IAnnotationViewModelEx annotationViewModelEx = annotationViewModel as IAnnotationViewModelEx;
			if (annotationViewModelEx != null)
			{
				annotationViewModelEx.Selected -= OnAnnotationSelected;
			}
		}

		void IUserCreatedAnnotationBlockUI.UpdateAnnotations(ObservableCollection<IAnnotationSettings> newCollection)
		{
			// Clearing and then re-adding each item at its own index makes item i of
			// ItemCollection the view model of settings item i, the pairing that removal, moves,
			// AddAnnotation and RemoveAnnotation rely on.
			uiResolver.ClearAnnotations();
			for (int i = 0; i < newCollection.Count; i++)
			{
				IAnnotationSettings item = newCollection[i];
				uiResolver.OnAnnotationAdded(item, i);
			}
		}

		void IUserCreatedAnnotationBlockUI.ClearAnnotations()
		{
			foreach (IAnnotationViewModel annotationViewModel in base.ItemCollection)
			{
				DeinitAnnotationViewModel(annotationViewModel);
			}
			base.ItemCollection.Clear();
		}

		private void UpdateAnnotations()
		{
			ObservableCollection<IAnnotationSettings> cachedCollection = backgroundResolver.ResubscribeAnnotations();
			uiResolver.UpdateAnnotations(cachedCollection);
		}

		ObservableCollection<IAnnotationSettings> IUserCreatedAnnotationBlockBg.ResubscribeAnnotations()
		{
			ObservableCollection<IAnnotationSettings> result;
			lock (annotationsCollectionLocker)
			{
				// GetOrAdd stores an empty collection for a ticker that has none, so the
				// subscription and later adds work on the stored instance.
				result = settings.Annotations.GetOrAdd(CurrentTicker,
					() => new ObservableCollection<IAnnotationSettings>());
			}
			if (settingsSubscription != null)
			{
				settingsSubscription.Dispose();
			}
			settingsSubscription = new DelegateCollectionSubscriptionHelper<IAnnotationSettings>(result, result, uiResolver.OnAnnotationAdded, uiResolver.OnAnnotationRemoved, uiResolver.OnAnnotationMoved, false);
			return result;
		}

		void IUserCreatedAnnotationBlockUI.OnAnnotationAdded(IAnnotationSettings item, int index)
		{
			// The provider builds the view model for these settings, and it is inserted at the
			// settings' index to keep both lists aligned.
			IAnnotationViewModel annotation = annotationProvider.GetAnnotation(item, coordinateValueProvider, context);
			IAnnotationViewModelEx annotationViewModel = annotation as IAnnotationViewModelEx;
			if (annotationViewModel != null)
			{
				annotationViewModel.Selected += OnAnnotationSelected;
			}
			ItemCollection.Insert(index, annotation);
		}

		private void OnAnnotationSelected(object sender, EventArgs e)
		{
			OnAnnotationSelected(new AnnotationEventArgs((IAnnotationViewModel)sender));
		}

		public event EventHandler<AnnotationEventArgs> AnnotationSelected;

		protected virtual void OnAnnotationSelected(AnnotationEventArgs e)
		{
			// Copying the delegate first means a handler removed on another thread between the
			// check and the call cannot cause a null invocation.
			EventHandler<AnnotationEventArgs> annotationSelected = AnnotationSelected;
			if (annotationSelected != null)
			{
				annotationSelected(this, e);
			}
		}

		void IUserCreatedAnnotationBlockUI.OnAnnotationRemoved(IAnnotationSettings item, int oldIndex)
		{
			// An index of -1 is treated as a reset: every item is cleared, and nothing is done
			// when the list is already empty.
			if (oldIndex == -1)
			{
				if (base.ItemCollection.Count > 0)
				{
					uiResolver.ClearAnnotations();
				}
				return;
			}
			IAnnotationViewModel arg = base.ItemCollection[oldIndex];
			base.ItemCollection.RemoveAt(oldIndex);
			DeinitAnnotationViewModel(arg);
		}

		void IUserCreatedAnnotationBlockUI.OnAnnotationMoved(IAnnotationSettings item, int oldIndex, int newIndex)
		{
			base.ItemCollection.Move(oldIndex, newIndex);
		}

		public IAnnotation AddAnnotation(Type annotationType)
		{
			IAnnotationSettings annotationSettings = annotationProvider.CreateAnnotationSettings(annotationType);
			ObservableCollection<IAnnotationSettings> observableCollection;
			lock (annotationsCollectionLocker)
			{
				observableCollection = settings.Annotations.GetOrAdd(CurrentTicker,
					() => new ObservableCollection<IAnnotationSettings>());
			}
			// With, say, two annotations, count is 2; adding the settings fires the subscription,
			// which inserts the new view model at index 2, and that item is returned. This holds
			// only if the Add notification has been handled by the time Add returns.
			int count = observableCollection.Count;
			observableCollection.Add(annotationSettings);
			return ItemCollection[count].Annotation;
		}

		public bool RemoveAnnotation(IAnnotation annotation)
		{
			// Matches by reference. The index found is also the settings index because both lists
			// are aligned, and removing the settings entry lets the subscription remove and
			// deinitialise the view model. Returns false when the annotation is not in this block.
			for (int i = ItemCollection.Count - 1; i >= 0; i--)
			{
				if (annotation == ItemCollection[i].Annotation)
				{
					settings.Annotations[CurrentTicker].RemoveAt(i);
					return true;
				}
			}
			return false;
		}

		public void DeselectAllAnnotations()
		{
			foreach (var annotation in ItemCollection)
			{
				annotation.Annotation.IsSelected = false;
			}
		}
	}
}
