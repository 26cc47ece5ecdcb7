/*
 * Core settings contracts. A settings frontend (ISettings) raises change notifications, saves,
 * resets single properties and may chain to a Parent, and each one exposes an ISettingsBackend
 * stored under a PersistId. Backends can be copied to a new id, cloned with a context and applied
 * to a frontend. ISettingsStorage loads, saves, removes, imports and exports settings by persist
 * id, while the managers hand out settings and create windows bound to them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Framework.Settings {
    public interface ISettings : INotifyPropertyChangingEx, INotifyPropertyChanged, ISavable {
        ISettingsBackend Backend { get; }
        ISettings Parent { get; set; }
        event EventHandler Saving;
        event EventHandler Saved;
        string PersistId { get; set; }
        void Copy(string newPersistId);
        bool ResetProperty(string propertyName);
    }

    public interface ISettingsAware {
        ISettingsApplier SettingsApplier { get; }
    }

    public interface ISettingsAware<TSettings> : ISettingsAware where TSettings : ISettings {
        new ISettingsApplier<TSettings> SettingsApplier { get; }
    }

    /// <summary>
    /// A window presenter identified by both PersistId and CategoryId, with an event for a change
    /// to each id.
    /// </summary>
    public interface ISettingsAwareWindow : IManagedPresenter, IWindowPresenter, IWindowOperations, IDynamicCaptionWindow, IViewMovableWithMouse, ISettingsAware {
        string PersistId { get; }
        string CategoryId { get; }
        event EventHandler<SettingsIdChangedEventArgs> PersistIdChanged;
        event EventHandler<SettingsIdChangedEventArgs> CategoryChanged;
    }

    public interface ISettingsBackend : ISavable {
        string PersistId { get; set; }
        event Action<ISettingsBackend> Saving;
        event Action<ISettingsBackend, string, string> PersistIdChanged;
        void Copy(string newPersistId);
        event Action<ISettingsBackend, string, string> Copied;
        /// <summary>
        /// The parameterless Clone and the context overload are separate members, so an
        /// implementation must provide both.
        /// </summary>
        ISettingsBackend Clone();
        ISettingsBackend Clone(ISettingsBackendCloningContext cloningContext);
        void ClearEventHandlers();
        void Apply(ISettings settings);
    }

    /// <summary>
    /// Maps originals to their clones, so a backend reached twice during one cloning pass can reuse
    /// a single copy instead of being cloned again.
    /// </summary>
    public interface ISettingsBackendCloningContext {
        bool TryGetClonedReference(ISettingsBackend original, out ISettingsBackend reference);
        void RegisterClonedReference(ISettingsBackend original, ISettingsBackend reference);
    }

    public interface ISettingsInstaller {
        ISettings GetHardcodedDefaults(string persistId, Type windowType);
    }

    public interface ISettingsManager {
        ISettingsStorage Storage { get; }
        ISettings GetSettings(Type windowType, string categoryId, string persistId);
    }

    public interface ISettingsSnapshot {
        void Apply(ISettings settings);
    }

    /// <summary>
    /// Storage is disposable and keyed by persist id; GetFreePersistId builds an id from the given
    /// prefix, and Reloaded passes the storage itself to handlers.
    /// </summary>
    public interface ISettingsStorage : IDisposable {
        ISettings Load(string persistId);
        void Save(string persistId, ISettings settings);
        void Remove(string persistId);
        void Reload();
        void HookIntoSettings(ISettings settings);
        string GetFreePersistId(string idPrefix);
        event Action<ISettingsStorage> Reloaded;
        void Store();
        void Export(string filename);
        void Import(string filename);
        string ValidateLayoutFile(string filename);
    }

    /// <summary>
    /// The ObservableCollection lets bindings follow windows being added to or removed from the
    /// open list.
    /// </summary>
    public interface IWindowSettingsManager {
        ObservableCollection<ISettingsAwareWindow> OpenWindows { get; }
        ISettingsAwareWindow CreateWindowWithSettings(Type presenterType, Dictionary<string, object> parameters, string categoryId, string persistId);
    }
}
