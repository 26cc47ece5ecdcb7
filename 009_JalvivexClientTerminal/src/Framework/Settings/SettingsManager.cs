using System;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Framework.Settings
{
  
    public class SettingsManager : ISettingsManager
    {
        #region Statics

        // Since we're using reflection in this class a lot, we want these types in variables for easy access.
        // We don't want to read these types every time, though. They are constants.
        private static readonly Type installerAttributeType = typeof(SettingsInstallerTypeAttribute);
        private static readonly Type installerInterface = typeof(ISettingsInstaller);
        public const string DefaultTypePostfix = "_Default";

        #endregion

        #region Fields

        private readonly ISettingsStorage storage;

        #endregion

        #region Init methods

        public SettingsManager(ISettingsStorage storage)
        {
            this.storage = storage;
        }

        #endregion

        #region Properties

        public ISettingsStorage Storage
        {
            get
            {
                return storage;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Lookup order is the stored object under persistId, then the per-type default (windows
        /// only), then the installer's hardcoded defaults. A window always ends with a non-null
        /// result or an exception. A category may return null.
        /// </summary>
        private ISettings LoadSettingsById(Type windowType, string persistId, bool isCategory)
        {
            ISettings result = null;
            if (persistId != null)
            {
                result = storage.Load(persistId);
            }
            if (!isCategory && result == null)
            {
                // Type.Name has no namespace, so a window type named ChartWindow reads the key
                // "ChartWindow_Default", and same-named types in different namespaces share it.
                result = storage.Load(windowType.Name + DefaultTypePostfix);
            }
            if (result == null)
            {
                // With a null persistId the installer is never consulted, so a window without a
                // per-type default fails at the check below.
                if (persistId != null)
                {
                    // Attempting to retrieve custom attributes, even if they're not defined will return empty array, null check is not needed.
                    var attributes = windowType.GetCustomAttributes(installerAttributeType, true);
                    // The inherit flag lets the attribute come from a base window class. Only the
                    // first attribute is used.
                    if (attributes.Length < 1)
                    {
                        throw new InvalidOperationException(windowType.Name + " window is settings aware, but doesn't have SettingsInstallerType attribute. This attribute is required.");
                    }

                    // We asked for a specific attribute, so type conversion is not expected to fail here, but we'll still check the result.
                    var installerAttribute = attributes[0] as SettingsInstallerTypeAttribute;
                    if (installerAttribute == null)
                    {
                        throw new InvalidOperationException("We asked for one attribute type and got another");
                    }

                    // If attribute type was specified incorrectly, installer type is null now.
                    Type installerType = installerAttribute.InstallerType;
                    if (installerType == null)
                    {
                        throw new InvalidOperationException("SettingsInstallerTypeAttribute.displayType should have non-null value");
                    }
                    if (!installerInterface.IsAssignableFrom(installerType))
                    {
                        throw new InvalidOperationException("SettingsInstallerType should implement ISettingsInstaller interface");
                    }

                    // CreateInstance needs a public parameterless constructor on the installer and
                    // throws otherwise.
                    var installerObject = Activator.CreateInstance(installerType) as ISettingsInstaller;
                    if (installerObject == null)
                    {
                        throw new InvalidOperationException("We've already checked for that, but it appears that SettingsInstallerType doesn't implement ISettingsInstaller interface");
                    }

                    result = installerObject.GetHardcodedDefaults(persistId, windowType);
                }

                // If we still don't have settings objects, and if it's not a category, we fail.
                if (!isCategory)
                {
                    // These checks cover only the installer path. Objects already found in storage
                    // are not checked for a PersistId.
                    if (result == null)
                    {
                        throw new InvalidOperationException("SettingsInstallerType should provide non-null hardcoded defaults object.");
                    }
                    if (result.PersistId == null)
                    {
                        throw new InvalidOperationException("[LOAD] Hardcoded defaults function should return settings object with persist id already filled in");
                    }
                }
            }

            // Null.Save() will throw exception. [LOAD] We're trying to perform a save because we need a callback to individual settings
            // to create actual object of type specified in settings. Simply registering in storage was not enough as we're holding two
            // references to the same object - one through storage.All, another through our local reference that was (possibly) retrieved from file.
            if (isCategory && result == null)
            {
                return null;
            }
            // The object is hooked into storage before Save, so the save callback runs on this
            // same instance.
            storage.HookIntoSettings(result);
            result.Save();
            return result;
        }

        /// <summary>
        /// Loads the settings object for a window and attaches its category settings object as parent, if one exists.
        /// </summary>
        /// <param name="windowType">Type of window that requested settings</param>
        /// <param name="categoryId">Id of one of the category settings objects</param>
        /// <param name="persistId">Id of the specific settings object that should be instantiated and populated with default values</param>
        /// <returns>Instantiated and populated settings object</returns>
        public ISettings GetSettings(Type windowType, string categoryId, string persistId)
        {
            var returnSettings = LoadSettingsById(windowType, persistId, false);
            // The category is loaded after the window settings. A null or unknown categoryId gives
            // no category.
            var categoryObject = LoadSettingsById(windowType, categoryId, true);

            // Without a category, Parent is left as the loaded object already had it.
            if (categoryObject != null)
            {
                returnSettings.Parent = categoryObject;
            }

            return returnSettings;
        }

        #endregion
    }
}
