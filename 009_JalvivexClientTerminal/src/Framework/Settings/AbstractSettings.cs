/*
 * Wraps a settings backend as a reader/writer and re-raises property changes of nested notifying
 * objects on the owning object under dotted names. At construction, reflection finds each public
 * property whose type implements INotifyPropertyChangingEx. It hooks the held value's changing and
 * changed events so they are re-raised on the holder with a "Name." prefix, and rewires whenever
 * the holder reports that property replaced. An assigned parent's events pass through for
 * properties that have no own backend value, and a nested ISettings that saves makes its owner
 * save.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Base;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Framework.Settings
{
	public abstract class AbstractSettings : ReaderWriterBase, ISettings
	{
		private static readonly Type inpcType = typeof(INotifyPropertyChangingEx);
		private static readonly Type readerBaseType = typeof(ReaderBase);

		/// <summary>
		/// NotifyPropertyChanging and NotifyPropertyChanged are non-public on ReaderBase. The
		/// static handlers call them on other ReaderBase instances, which C# protected access does
		/// not allow from this class, so they are looked up once and invoked by reflection.
		/// </summary>
		private static readonly MethodInfo npChangingMethod = readerBaseType.GetNonGenericMethod(
			"NotifyPropertyChanging", BindingFlags.NonPublic | BindingFlags.Instance);

		private static readonly MethodInfo npChangedMethod = readerBaseType.GetNonGenericMethod(
			"NotifyPropertyChanged", BindingFlags.NonPublic | BindingFlags.Instance);

		private static readonly Type collectionType = typeof(ISettingsBindingList<>);

		private readonly ISettingsBackend backend;
		private readonly Type backendType;

		private ISettings parent;

		protected AbstractSettings(ISettingsBackend backend)
			: base(backend)
		{
			this.backend = backend;
			backendType = this.backend.GetType();
			// Passing this as both holder and owner marks the top level, where ProcessProperty
			// also descends one level and links Saved.
			SetUpCascadingNotification(null, this, this);
		}

		private static void SetUpCascadingNotification(string prefixPath, ReaderBase baseObject, AbstractSettings owner)
		{
			// Only the declared property type is tested. Besides wiring the current value, a
			// handler on the holder re-runs ProcessProperty when the holder reports this property
			// changed, so a replaced value is wired as well.
			foreach (var property in baseObject.GetType().GetProperties())
				if (inpcType.IsAssignableFrom(property.PropertyType))
				{
					ProcessProperty(prefixPath, baseObject, property, owner);

					baseObject.PropertyChanged += GenerateOuterPropertyChangedHandler(prefixPath, baseObject, property, owner);
				}
		}

		private static void ProcessProperty(string prefixPath, ReaderBase baseObject, PropertyInfo property, AbstractSettings owner)
		{
			var value = property.GetValue(baseObject, null);
			var inpcValue = value as INotifyPropertyChangingEx;
			if (value != null && inpcValue != null)
			{
				// Path prefix for names the value raises: property Chart at the top gives
				// "Chart.", and Colors inside it gives "Chart.Colors.".
				string currentPropertyPrefix = property.Name + ".";
				if (prefixPath != null)
					currentPropertyPrefix = prefixPath + currentPropertyPrefix;

				inpcValue.PropertyChangingEx += GeneratePropertyChangingHandler(currentPropertyPrefix, baseObject);
				inpcValue.PropertyChanged += GeneratePropertyChangedHandler(currentPropertyPrefix, baseObject);

				// Only the owner's own properties descend and link Saved. In the recursive call
				// the holder is the nested object, so the walk stops one level down.
				if (ReferenceEquals(baseObject, owner))
				{
					var readerBase = inpcValue as ReaderBase;
					if (readerBase != null)
						SetUpCascadingNotification(currentPropertyPrefix, readerBase, owner);

					var settings = inpcValue as ISettings;
					if (settings != null)
						settings.Saved += GenerateSavedHandler(owner);
				}
			}
		}

		private static EventHandler GenerateSavedHandler(AbstractSettings owner)
		{
			return (s, a) => owner.Save();
		}

		private static PropertyChangingExEventHandler GeneratePropertyChangingHandler(string prefixPath, ReaderBase baseObject)
		{
			return (sender, args) =>
				{
					// For example, "Color" raised by the value held in Chart becomes "Chart.Color"
					// on the holder, with the other fields copied.
					var modifiedArgs = new PropertyChangingExEventArgs(prefixPath + args.PropertyName, args.OldValue,
																		args.NewValue,
																		canChangeValue: args.CanChangeValue)
						{
							AllowChange = args.AllowChange,
							RejectReason = args.RejectReason,
						};
					// The finally block copies the verdict (AllowChange, RejectReason) back to the
					// inner args, plus a replaced NewValue if the original event permits it. The
					// inner sender therefore sees a veto even when the reflected call throws,
					// which Invoke reports as TargetInvocationException.
					try
					{
						npChangingMethod.Invoke(baseObject, new object[] { modifiedArgs });
					}
					finally
					{
						if (args.CanChangeValue)
							args.NewValue = modifiedArgs.NewValue;
						args.AllowChange = modifiedArgs.AllowChange;
						args.RejectReason = modifiedArgs.RejectReason;
					}
				};
		}

		private static PropertyChangedEventHandler GeneratePropertyChangedHandler(string prefixPath, ReaderBase baseObject)
		{
			return (sender, args) =>
				{
					var modifiedPropertyName = prefixPath + args.PropertyName;
					npChangedMethod.Invoke(baseObject, new object[] { modifiedPropertyName });
				};
		}

		private static PropertyChangedEventHandler GenerateOuterPropertyChangedHandler(string prefixPath, ReaderBase baseObject,
																						PropertyInfo currentProperty, AbstractSettings owner)
		{
			return (sender, args) =>
					{
						if (args.PropertyName != currentProperty.Name)
							return;
						ProcessProperty(prefixPath, baseObject, currentProperty, owner);
					};
		}

		public ISettingsBackend Backend
		{
			get { return backend; }
		}

		public virtual ISettings Parent
		{
			get { return parent; }
			set
			{
				// Assigning the same parent again removes and re-adds the handlers, so they never
				// double up; any other value throws once a parent is set.
				if (parent != null && !ReferenceEquals(parent, value))
					throw new NotImplementedException("Currently, you can't change parent of the settings object once it's set. Well, you can, " +
														"but it will potentially mess up other settings objects.");
				if (parent != null)
				{
					parent.PropertyChangingEx -= OnValuePropertyChangingEx;
					parent.PropertyChanged -= OnValuePropertyChanged;
				}
				parent = value;
				if (value != null)
				{

					value.PropertyChangingEx += OnValuePropertyChangingEx;
					value.PropertyChanged += OnValuePropertyChanged;
				}
			}
		}

		public event EventHandler Saving;

		protected virtual void OnSaving()
		{
			var handler = Saving;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		public event EventHandler Saved;

		protected virtual void OnSaved()
		{
			var handler = Saved;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		public override void Save()
		{
			// Saving fires before the backend writes and Saved after; owners subscribed in
			// ProcessProperty save in response to Saved.
			OnSaving();
			base.Save();
			OnSaved();
		}

		private bool PropertyEventForwardNecessary(string propertyName)
		{
			// Dotted names are nested paths and are never forwarded. A flat name needs a
			// <Name>HasValue property on the backend or this throws, and is forwarded only when
			// that property reads false: the parent raises FontSize, FontSizeHasValue is false, so
			// this object raises FontSize too.
			if (propertyName.Contains("."))
				return false;
			var hasValueProperty = backendType.GetProperty(propertyName + "HasValue");
			if (hasValueProperty == null)
				throw new InvalidOperationException("[EVFWD] Backend type " + backendType.FullName + " doesn't have has-value property `"
													+ propertyName + "HasValue` to accompany " + propertyName);
			return !(bool)hasValueProperty.GetValue(backend, null); //if there is no backing value - we have to handle it
		}

		private void OnValuePropertyChangingEx(object sender, PropertyChangingExEventArgs e)
		{
			if (!PropertyEventForwardNecessary(e.PropertyName))
				return;
			NotifyPropertyChanging(e);
		}

		private void OnValuePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!PropertyEventForwardNecessary(e.PropertyName))
				return;
			NotifyPropertyChanged(e.PropertyName);
		}

		public string PersistId
		{
			get { return backend.PersistId; }
			set { backend.PersistId = value; }
		}

		public void Copy(string newPersistId)
		{
			backend.Copy(newPersistId);
		}

		/// <summary>
		/// Clears this object's own stored value and returns whether one existed, returning false
		/// without any event. Collection properties only get HasValue set to false, with no events
		/// or save. Others raise a vetoable changing event whose new value is the parent's value,
		/// or the type default without a parent (0 for int, null for references), then clear the
		/// flag, save and raise changed.
		/// </summary>
		public bool ResetProperty(string propertyName)
		{
			var frontendType = GetType();
			var frontProperty = frontendType.GetProperty(propertyName);
			if (frontProperty == null)
				throw new InvalidOperationException("The frontend type " + frontendType.FullName + " doesn't have property called `" + propertyName + "`");
			var hasValueProperty = backendType.GetProperty(propertyName + "HasValue");
			if (hasValueProperty == null)
				throw new InvalidOperationException("[RESET] Backend type " + backendType.FullName + " doesn't have has-value property `" +
													propertyName + "HasValue` to accompany " + frontendType.FullName + "." + frontProperty.Name);
			if (!(bool)hasValueProperty.GetValue(backend, null))
				return false; //if there is no backing value - we're done

			object newValue;
			object oldValue;
			PropertyChangingExEventArgs changeArgs;

			if (frontProperty.PropertyType.IsAssignableToGenericType(collectionType))
			{
				var collection = frontProperty.GetValue(this, null);
				if (collection == null)
					throw new InvalidOperationException("Can't reset collection property that's null");
				var type = collection.GetType();
				var collHasValueProperty = type.GetProperty("HasValue");
				if (collHasValueProperty == null)
					throw new InvalidOperationException("Collection " + type.FullName + " doesn't have `HasValue` property");
				collHasValueProperty.SetValue(collection, false, null); //those are custom collections, we're querying has value property
				return true;
			}

			if (parent != null)
			{
				var parentType = parent.GetType();
				var sourceProperty = parentType.GetProperty(propertyName);
				if (sourceProperty == null)
					throw new InvalidOperationException("Parent type " + parentType.FullName + " doesn't have property `" + propertyName +
													"`, child type if " + frontendType.FullName);

				newValue = sourceProperty.GetValue(parent, null);
			}
			else
			{
				//send default value
				newValue = frontProperty.PropertyType.IsValueType ? Activator.CreateInstance(frontProperty.PropertyType) : null;
			}
			oldValue = frontProperty.GetValue(this, null);
			// canChangeValue false: listeners may veto but not substitute the value.
			changeArgs = new PropertyChangingExEventArgs(propertyName, oldValue, newValue, canChangeValue: false);

			try { NotifyPropertyChanging(changeArgs); }
			catch (Exception ex)
			{
				// A listener that set AllowChange to false before throwing yields the cancellation
				// message; otherwise the exception is wrapped directly.
				if (changeArgs.AllowChange)
					throw new PropertyChangeFailedException(ex);
				throw new PropertyChangeFailedException(string.Format("One of the consumers canceled the property changing with the exception:\n{0}",
																		ex.Message), ex);
			}
			if (!changeArgs.AllowChange)
				throw new PropertyChangeFailedException(changeArgs.RejectReason);

			// Reached only after every changing listener agreed, so a veto leaves the backend
			// value and storage untouched.
			hasValueProperty.SetValue(backend, false, null);
			Save();

			try
			{ NotifyPropertyChanged(propertyName); }
			catch (Exception ex)
			{
				throw new PropertyChangeFailedException(string.Format("One of the consumers or the subscribers for the property failed with the exception:\n{0}", ex), ex);
			}
			return true;
		}
	}
}
