/*
 * Provides the reflection-driven base for settings backends: objects whose public properties hold
 * configuration values, each with a companion "<Name>HasValue" property marking whether that value
 * is set. Save, PersistId and Copy only raise events, and a storage that subscribes to them
 * (AbstractSettingsStorage.HookIntoBackend) does the persisting. Clone makes a deep copy by
 * MemberwiseClone, then replaces nested backends, generic collections and dictionaries with
 * copies, sharing one cloning context so a backend reached twice maps to one clone. Apply pushes
 * the backend's values into a frontend ISettings of the type named by
 * FrontendSettingsTypeAttribute, recursing into nested backends and refilling collections.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Framework.Settings
{
    public abstract class AbstractSettingsBackend : ISettingsBackend, ISavable
    {
        /// <summary>
        /// Suffix of the companion flag property: Apply skips every property ending with it, and
        /// for a property "Width" reads "WidthHasValue" to choose between copying the value and
        /// calling ResetProperty("Width").
        /// </summary>
        public const string HasValuePostfix = "HasValue";
        /// <summary>
        /// Tested with IsAssignableFrom against property and item types; collectionType is an open
        /// generic, so it is matched through IsAssignableToGenericType instead.
        /// </summary>
        private static readonly Type backendType = typeof(ISettingsBackend);
        private static readonly Type collectionType = typeof(System.Collections.Generic.ICollection<>);
        private static readonly Type dictionaryType = typeof(IDictionary);
        private static readonly Type enumerableType = typeof(IEnumerable);
        private string persistId;

        #region Saving and persistance
        /// <summary>
        /// Raises Saving and nothing else; with no subscriber, such as a storage hooked to this
        /// backend, the call persists nothing.
        /// </summary>
        public virtual void Save()
        {
            if (Saving != null)
                Saving(this);
        }

        [System.ComponentModel.Browsable(false)]
        public virtual string PersistId
        {
            get { return persistId; }
            // The field changes before PersistIdChanged fires, so handlers see the new id on the
            // backend and get the old one as an argument; the event fires even when the value is
            // the same.
            set
            {
                var oldId = persistId;
                persistId = value;
                // Copied into a local so a handler removed between the null check and the call
                // cannot cause a null invocation.
                var changed = PersistIdChanged;
                if (changed != null)
                    changed(this, oldId, value);
            }
        }

        /// <summary>
        /// Unlike the PersistId setter, this raises Copied, not PersistIdChanged, so a hooked
        /// storage saves under the new id without removing the entry stored under the old one.
        /// </summary>
        public void Copy(string newPersistId)
        {
            var oldId = persistId;
            persistId = newPersistId;
            var copied = Copied;
            if (copied != null)
                copied(this, oldId, newPersistId);
        }

        public virtual event Action<ISettingsBackend> Saving;
        public virtual event Action<ISettingsBackend, string, string> PersistIdChanged;
        public virtual event Action<ISettingsBackend, string, string> Copied;

        /// <summary>
        /// Used on every fresh clone, because MemberwiseClone copies the event fields and the clone
        /// would otherwise call the original's subscribers when saved or renamed.
        /// </summary>
        public virtual void ClearEventHandlers()
        {
            Copied = null;
            Saving = null;
            PersistIdChanged = null;
        }

        #endregion

        #region State restore

        /// <summary>
        /// Starts a new cloning context, so clones are reused only within this one call's object
        /// graph.
        /// </summary>
        public ISettingsBackend Clone()
        {
            return Clone(new SettingsBackendCloningContext());
        }

        /// <summary>
        /// Returns the clone already registered for this backend in the same context, which makes
        /// shared or cyclic references between backends map to a single clone.
        /// </summary>
        public ISettingsBackend Clone(ISettingsBackendCloningContext cloningContext)
        {
            ISettingsBackend existingReference;
            if (cloningContext.TryGetClonedReference(this, out existingReference))
                return existingReference;

            // The copy is shallow: until replaced below, the clone shares every reference-typed
            // value with the original, and strings and other non-collection objects stay shared
            // for good.
            var cloned = (ISettingsBackend)this.MemberwiseClone();
            cloned.ClearEventHandlers();
            // Registered before the properties are cloned, so a cycle back to this backend finds
            // the unfinished clone instead of cloning again.
            cloningContext.RegisterClonedReference(this, cloned);
            // Properties are read from the clone, which still holds the original's references, and
            // each one needing a deep copy is overwritten through its setter.
            var backendTypeProps = cloned.GetType().GetProperties();
            foreach (var pi in backendTypeProps)
            {
                var value = pi.GetValue(cloned, null);
                // The runtime type is preferred so a property declared as an interface or object
                // but holding a backend or a List<T> is still recognised; for a null value the
                // declared type is tested.
                var propertyType = value != null
                    ? value.GetType()
                    : pi.PropertyType;

                // A nested backend is cloned with the same context; a null nested backend stays
                // null.
                if (backendType.IsAssignableFrom(propertyType))
                {
                    if (value != null)
                    {
                        var backend = value as ISettingsBackend;
                        if (backend != null)
                        {
                            backend = backend.Clone(cloningContext);
                            pi.SetValue(cloned, backend, null);
                        }
                    }
                }
                else if (propertyType.IsGenericType && propertyType.IsAssignableToGenericType(collectionType))
                {
                    // CloneCollection only rebuilds types with one generic argument and returns
                    // null otherwise, e.g. for a Dictionary<K,V>; on null the shallow reference is
                    // kept unless the dictionary check below replaces it.
                    var clone = CloneCollection(cloningContext, propertyType, value);
                    if (clone != null)
                    {
                        pi.SetValue(cloned, clone, null);
                    }
                }

                // Not an else: a generic dictionary passed over by CloneCollection for having two
                // type arguments reaches this check and is copied here.
                if (dictionaryType.IsAssignableFrom(propertyType))
                {
                    var clone = CloneDictionary(cloningContext, propertyType, value);
                    if (clone != null)
                    {
                        pi.SetValue(cloned, clone, null);
                    }
                }
            }

            return cloned;
        }

        /// <summary>
        /// Builds a new instance of the same type through its parameterless constructor and public
        /// Add, copying items in enumeration order. Example: a List&lt;MyBackend&gt; holding [a,
        /// null, b] becomes a new list [clone(a), null, clone(b)]; a List&lt;int&gt; gets the same
        /// numbers. Non-backend reference items other than dictionaries, strings included, are
        /// shared with the original.
        /// </summary>
        private object CloneCollection(ISettingsBackendCloningContext cloningContext, Type typeOfCollection, object collection)
        {
            if (typeOfCollection.GetGenericArguments().Length == 1)
            {
                if (collection == null)
                    return null;

                var getEnumerator = typeOfCollection.GetMethod("GetEnumerator");
                if (getEnumerator == null)
                {
                    throw new InvalidOperationException("Collection type " + typeOfCollection.FullName + " doesn't have GetEnumerator property");
                }

                var collectionClone = Activator.CreateInstance(typeOfCollection);
                // GetMethod by name alone throws AmbiguousMatchException when the type has several
                // public Add overloads.
                var addInValue = typeOfCollection.GetMethod("Add");
                if (addInValue == null)
                {
                    throw new InvalidOperationException("Collection type " + typeOfCollection.FullName + " doesn't have Add(item) method");
                }

                var enumerator = (IEnumerator) getEnumerator.Invoke(collection, null);
                while (enumerator.MoveNext())
                {
                    var item = enumerator.Current;
                    if (item == null)
                    {
                        // A one-element object array holding null passes null as the single Add
                        // argument.
                        addInValue.Invoke(collectionClone, new object[1]);
                    }
                    else
                    {
                        var typeOfItem = item.GetType();
                        object itemClone;
                        if (backendType.IsAssignableFrom(typeOfItem))
                        {
                            var backend = item as ISettingsBackend;
                            if (item is ISettingsBackend == false)
                            {
                                throw new InvalidOperationException("Although item's not null and we've checked its type, cast has failed");
                            }
                            itemClone = backend.Clone(cloningContext);
                        }
                        else if (typeOfItem.IsValueType)
                        {
                            // For a collection of a value type, the Add call unboxes the item, so
                            // the new collection stores its own copy.
                            itemClone = item;
                        }
                        else if (dictionaryType.IsAssignableFrom(typeOfItem))
                        {
                            // A nested dictionary is deep-copied; a nested collection is not, and
                            // falls to the shared branch below.
                            itemClone = CloneDictionary(cloningContext, typeOfItem, item);
                        }
                        else
                        {
                            itemClone = item;
                        }
                        addInValue.Invoke(collectionClone, new[] {itemClone});
                    }                    
                }

                return collectionClone;
            }

            return null;
        }

        /// <summary>
        /// Rebuilds the dictionary by reading Keys, fetching each value through the indexer and
        /// calling Add(key, valueClone) on a new instance of the same type. Keys are never cloned;
        /// backend values are cloned with the shared context, and single-argument generic
        /// collections go through CloneCollection. Example: {"a": backendX, "b": 5} becomes {"a":
        /// clone(backendX), "b": 5}.
        /// </summary>
        private object CloneDictionary(ISettingsBackendCloningContext cloningContext, Type typeOfDictionary, object dictionary)
        {
            if (dictionary == null)
                return null;

            var getKeys = typeOfDictionary.GetMethod("get_Keys");
            if (getKeys == null)
            {
                throw new InvalidOperationException("Dictionary type " + typeOfDictionary.FullName + " doesn't have Keys property");
            }

            var getByIndexer = typeOfDictionary.GetMethod("get_Item");
            if (getByIndexer == null)
            {
                throw new InvalidOperationException("Dictionary type " + typeOfDictionary.FullName + " doesn't have indexer property");
            }

            var dictionaryClone = Activator.CreateInstance(typeOfDictionary);
            var addInValue = typeOfDictionary.GetMethod("Add");
            if (addInValue == null)
            {
                throw new InvalidOperationException("Dictionary type " + typeOfDictionary.FullName + " doesn't have Add(key, item) method");
            }

            var keys = (ICollection)getKeys.Invoke(dictionary, null);

            var enumerator = keys.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var key = enumerator.Current;
                var value = getByIndexer.Invoke(dictionary, new[] { key });

                if (value == null)
                {
                    // A null value is kept under its key.
                    addInValue.Invoke(dictionaryClone, new[] { key, null });
                }
                else
                {
                    var typeOfValue = value.GetType();
                    object valueClone;
                    if (backendType.IsAssignableFrom(typeOfValue))
                    {
                        var backend = value as ISettingsBackend;
                        if (value is ISettingsBackend == false)
                        {
                            throw new InvalidOperationException("Although item's not null and we've checked its type, cast has failed");
                        }
                        valueClone = backend.Clone(cloningContext);
                    }
                    else if (typeOfValue.IsValueType)
                    {
                        valueClone = value;
                    }
                    else if (typeOfValue.IsGenericType && typeOfValue.IsAssignableToGenericType(collectionType))
                    {
                        valueClone = CloneCollection(cloningContext, typeOfValue, value);
                    }
                    else
                    {
                        valueClone = value;
                    }

                    addInValue.Invoke(dictionaryClone, new[] { key, valueClone });
                }
            }

            return dictionaryClone;
        }

        /// <summary>
        /// Copies this backend's state into a frontend object. It first checks that the backend's
        /// FrontendSettingsTypeAttribute names a type the frontend is an instance of, and throws
        /// before touching anything if not. For each public property other than PersistId and the
        /// HasValue flags, it recurses into a nested backend, resets the frontend property when the
        /// flag is false, refills the frontend collection, or sets the value directly.
        /// </summary>
        public void Apply(ISettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException("settings");

            var attributes = GetType().GetCustomAttributes(typeof(FrontendSettingsTypeAttribute), false);
            if (attributes.Length < 1)
                throw new InvalidOperationException("ISettingsBackend should have FrontendSettingsTypeAttribute pointing to the ISettings type it's used with");
            var attr = attributes[0] as FrontendSettingsTypeAttribute;
            if (attr == null)
                throw new InvalidOperationException("We've asked for an attribute of one type (" + typeof(FrontendSettingsTypeAttribute).Name + "), but apparently got another one (" + attributes[0].GetType().Name + ")");
            if (attr.FrontendType.IsInstanceOfType(settings) == false)
                throw new InvalidOperationException(
                    "This backend (" + GetType().Name + ") is incompatible with the supplied frontend (" + settings.GetType().Name + ").");

            var frontendType = settings.GetType();
            // One context for the whole call, so a backend appearing in several collections of
            // this backend is cloned once and those frontend collections share that clone.
            var cloningContext = new SettingsBackendCloningContext();
            var myProps = GetType().GetProperties();
            foreach (var pi in myProps)
            {
                if (pi.Name.EndsWith(HasValuePostfix) || (pi.Name == "PersistId"))
                {
                    // we don't save those values into frontend since they're only meant for backend serialization while ISettings interface is enough for configuration         
                    // PersistId - we shouldn't overwrite it in the frontend
                    continue;
                }

                // The declared type is tested here, unlike in Clone. A nested backend applies
                // itself to the frontend object in the property of the same name, which must be
                // non-null and an ISettings or Apply throws; a null backend value leaves the
                // frontend untouched.
                if (backendType.IsAssignableFrom(pi.PropertyType))
                {
                    var value = pi.GetValue(this, null); // backend value
                    if (value != null)
                    {
                        var backend = value as ISettingsBackend;
                        if (backend != null)
                        {
                            var frontendProperty = frontendType.GetProperty(pi.Name, BindingFlags.Public | BindingFlags.Instance);
                            var frontend = frontendProperty.GetValue(settings, null);
                            if (frontend != null)
                            {
                                var frontendSettings = frontend as ISettings;
                                if (frontendSettings != null)
                                {
                                    backend.Apply(frontendSettings);
                                }
                                else
                                {
                                    throw new InvalidOperationException("The frontend property `" + frontendType.Name + "." + frontendProperty.Name + "` that matches the backend property `" + GetType().Name + "." + pi.Name + "` has the value that's not an ISettings");    
                                }
                            }
                            else
                            {
                                throw new InvalidOperationException("The frontend property `" + frontendType.Name + "." + frontendProperty.Name + "` returns null as a value.");
                            }
                        }
                    }
                }
                else
                {
                    // has-value
                    var backendHasValue = GetType().GetProperty(pi.Name + HasValuePostfix, BindingFlags.Public | BindingFlags.Instance);
                    // Every non-backend property needs a matching flag property, e.g. Width needs
                    // a public WidthHasValue returning bool, or Apply throws.
                    if (backendHasValue == null)
                    {
                        throw new InvalidOperationException("[BKAPL] Backend type " + GetType().FullName + " doesn't have has-value property `" + pi.Name + "HasValue`");
                    }
                    // An unset value is not copied: ResetProperty(name) is called and the backend
                    // property itself is never read.
                    if ((bool)backendHasValue.GetValue(this, null) == false)
                    {
                        settings.ResetProperty(pi.Name);
                        continue;
                    }

                    var propertyType = pi.PropertyType;
                    // string implements IEnumerable but is applied as a plain value, so it is kept
                    // out of the collection path.
                    if (enumerableType.IsAssignableFrom(propertyType) && propertyType != typeof(string))
                    {
                        var backendValue = pi.GetValue(this, null);
                        // A null backend collection leaves the frontend collection as it is.
                        if (backendValue != null)
                        {
                            var typeOfBackendValue = backendValue.GetType();
                            var backendGetEnumerator = typeOfBackendValue.GetMethod("GetEnumerator");
                            if (backendGetEnumerator == null)
                            {
                                throw new InvalidOperationException("Enumerable type " + typeOfBackendValue.FullName + " doesn't have GetEnumerator property");
                            }

                            var frontendProperty = frontendType.GetProperty(pi.Name, BindingFlags.Public | BindingFlags.Instance);
                            if (frontendProperty == null)
                            {
                                throw new InvalidOperationException("Frontend type " + frontendType.FullName + " doesn't have a property `" + pi.Name + "` for it's backend type " + GetType().FullName);
                            }
                            var frontendCollection = frontendProperty.GetValue(settings, null);
                            if (frontendCollection == null)
                            {
                                throw new InvalidOperationException("While backend collection is not null, frontend collection is null");
                            }
                            var typeOfFrontendCollection = frontendCollection.GetType();
                            var addToFrontendCollection = typeOfFrontendCollection.GetMethod("Add");
                            if (addToFrontendCollection == null)
                            {
                                throw new InvalidOperationException("Collection frontend type " + typeOfFrontendCollection.FullName + " doesn't have Add(item) method");
                            }
                            var resetFrontendCollection = typeOfFrontendCollection.GetMethod("Clear");
                            if (resetFrontendCollection == null)
                            {
                                throw new InvalidOperationException("Collection frontend type " + typeOfFrontendCollection.FullName + " doesn't have Clear() method");
                            }
                            // The frontend collection object is kept and refilled rather than
                            // replaced: Clear runs first, then each backend item is added in
                            // order, with nested backends cloned so the frontend never holds this
                            // backend's own instances.
                            resetFrontendCollection.Invoke(frontendCollection, null);

                            var enumerator = (IEnumerator)backendGetEnumerator.Invoke(backendValue, null);
                            while (enumerator.MoveNext())
                            {
                                var item = enumerator.Current;
                                if (item == null)
                                {
                                    addToFrontendCollection.Invoke(frontendCollection, new object[1]);
                                }
                                else
                                {
                                    var typeOfItem = item.GetType();
                                    object itemClone;
                                    if (backendType.IsAssignableFrom(typeOfItem))
                                    {
                                        var backend = item as ISettingsBackend;
                                        if (item is ISettingsBackend == false)
                                        {
                                            throw new InvalidOperationException("Although item's not null and we've checked its type, cast has failed");
                                        }
                                        itemClone = backend.Clone(cloningContext);
                                    }
                                    else if (typeOfItem.IsValueType)
                                    {
                                        itemClone = item;
                                    }
                                    else
                                    {
                                        itemClone = item;
                                    }
                                    addToFrontendCollection.Invoke(frontendCollection, new[] { itemClone });
                                }
                            }
                        }
                    }
                    else
                    {
                        // just apply a property value
                        var frontendProperty = frontendType.GetProperty(pi.Name, BindingFlags.Public | BindingFlags.Instance);
                        var backendValue = pi.GetValue(this, null);
                        // The value is assigned as is, so reference values end up shared between
                        // backend and frontend.
                        frontendProperty.SetValue(settings, backendValue, null);
                    }
                }
            }   
        }
        #endregion
    }   
}
