/*
 * Checks a configured appcast site for newer terminal versions, shows the update prompt and
 * detects whether the last installer run took effect. Each CheckForUpdates call builds a fresh
 * CustomNetSparkle. When that updater is about to exit for the installer, the latest offered
 * version is written to a marker file under the roaming application data folder, and the
 * application is shut down. The next check compares the marker with the installed version to
 * detect a failed install. The settings classes hold the update site, fall back through a parent
 * to a built-in default, and show it in the settings pane.
 */
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Part.LoginControl;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Pane;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors;
using Jalvivex.ClientTerminal.Part.Splash;
using Jalvivex.ClientTerminal.Properties;
using Jalvivex.ClientTerminal.Service;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;
using NetSparkle;
using NLog;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Version = System.Version;

namespace Jalvivex.ClientTerminal.Framework.Updates
{
    [SettingsInstallerType(typeof(UpdateManagerSettingsInstaller))]
    [SettingsInterfaceInstallerType(
        typeof(UpdateManagerSettingsInterfaceInstaller))]
    public class UpdateManager :
                            IUpdateManager, ISplashInterruptor,
                            ISettingsAware<UpdateManagerSettings>,
                            ISettingsApplier<UpdateManagerSettings>
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public const string UpdateManagerPersistId = "UpdateManager";

        public const string PlannedUpdateMarkerFileName = "update.tmp";

        /// <summary>
        /// The marker holds the version that was about to be installed, and it survives the restart
        /// between the installer launch and the next check.
        /// </summary>
        public static readonly string PlannedUpdateMarkerFilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "JalvivexTerminal", PlannedUpdateMarkerFileName);


        private readonly ICloseMinimizeManager closeMinimizeManager;
        private readonly IWindowManager windowManager;

        /// <summary>
        /// Set only through ApplySettings. A null value or an empty UpdateSite makes every check
        /// return CouldNotDetermine.
        /// </summary>
        private UpdateManagerSettings settings;

        /// <summary>
        /// Null unless OverrideVersion was called; passed to each new CustomNetSparkle.
        /// </summary>
        private Version overrideVersion;

        /// <summary>
        /// Version of the first appcast item from the last completed check, or null. The exit
        /// handler writes this value to the marker file.
        /// </summary>
        private string latestAvailableUpdate;


        public UpdateManager(ISettingsManager settingsManager, ICloseMinimizeManager closeMinimizeManager,
            IWindowManager windowManager)
        {
            this.closeMinimizeManager = closeMinimizeManager;
            this.windowManager = windowManager;
            // Settings are loaded here with a null category and the fixed persist id, before any
            // check can run.
            ApplySettings(settingsManager.GetSettings(GetType(), CategoryId, PersistId));
        }


        /// <summary>
        /// When ignoreUserSkipped is true, a version the user chose to skip is shown anyway, and
        /// the stored skip choice is restored afterwards.
        /// </summary>
        public NetSparkle.Sparkle.UpdateStatus CheckForUpdates(IntPtr ownerWindowHandle, bool ignoreUserSkipped = false)
        {
            if (settings == null || string.IsNullOrEmpty(settings.UpdateSite))
            {
                return NetSparkle.Sparkle.UpdateStatus.CouldNotDetermine;
            }

            Icon icon = Resources.Jalvivex;
            // The updater is disposed at the end of each call, so the exit handler is attached to
            // a fresh instance each time.
            using (var sparkle = new CustomNetSparkle(
                    settings.UpdateSite,
                    icon,
                    referenceAssembly: null,
                    factory: new LocalNetSparkleUIFactory(ownerWindowHandle),
                    overrideVersion: overrideVersion))
            {
                sparkle.AboutToExitForInstallerRun += OnSparkleAboutToExitForInstallerRun;

                NetSparkleAppCastItem[] latestVersions;
                NetSparkleConfiguration config;
                NetSparkle.Sparkle.UpdateStatus updateStatus;
                // Loading the configuration and querying the appcast may throw. Any failure is
                // logged and reported as CouldNotDetermine, and the marker file is left untouched.
                try
                {
                    config = sparkle.GetApplicationConfig();
                    updateStatus = sparkle.GetUpdateStatus(config, out latestVersions);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Update check failed with exception");
                    return NetSparkle.Sparkle.UpdateStatus.CouldNotDetermine;
                }

                // If a planned version is newer than the installed one, the last install did not
                // take effect, so the user is warned and no new update is offered this time. The
                // marker is cleared in either case.
                string plannedUpdateVersion = GetPlannedUpdateVersion();
                if (plannedUpdateVersion != null)
                {
                    // Example: a marker of 2.1.0 with 2.0.0 installed compares greater, so the
                    // failure message is shown. With 2.1.0 installed the compare gives zero, and
                    // the marker is only deleted.
                    if (new Version(plannedUpdateVersion)
                        .CompareTo(new Version(config.InstalledVersion)) > 0)
                    {
                        // Listeners get BeginInterrupt before the modal message box and
                        // EndInterrupt after it.
                        RaiseBeginInterrupt();
                        WpfMessageBox.ShowEx(null, null, null, WpfMessageBoxButtonDescriptors.OK,
                            MessageBoxIcon.Exclamation, DialogResult.OK, DialogResult.OK,
                            new UpdateFailedMessageView());
                        RaiseEndInterrupt();
                        SetPlannedUpdateVersion(null);
                        return NetSparkle.Sparkle.UpdateStatus.CouldNotDetermine;
                    }
                    else
                    {
                        SetPlannedUpdateVersion(null);
                    }
                }

                // Set whatever the status is, so even a skipped version is what the exit handler
                // would record.
                latestAvailableUpdate = latestVersions?.Length > 0 ? latestVersions[0].Version : null;

                if (updateStatus == NetSparkle.Sparkle.UpdateStatus.UpdateAvailable ||
                    (updateStatus == NetSparkle.Sparkle.UpdateStatus.UserSkipped && ignoreUserSkipped))
                {
                    // The skip setting is read before the prompt and written back after it. When
                    // ignoreUserSkipped is true, any skip chosen in this prompt is replaced by the
                    // earlier one.
                    string skippedVersion = sparkle.Configuration.SkipThisVersion;
                    RaiseBeginInterrupt();
                    sparkle.ShowUpdateNeededUI(latestVersions, false);
                    RaiseEndInterrupt();
                    if (ignoreUserSkipped)
                    {
                        sparkle.Configuration.SetVersionToSkip(skippedVersion);
                    }
                }

                return updateStatus;
            }
        }

        /// <summary>
        /// A non-null version writes the marker file and null deletes it. Errors are logged, not
        /// thrown.
        /// </summary>
        private void SetPlannedUpdateVersion(string version)
        {
            try
            {
                if (version != null)
                {
                    File.WriteAllText(PlannedUpdateMarkerFilePath, version);
                }
                else
                {
                    File.Delete(PlannedUpdateMarkerFilePath);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Unable to save planned update version {0}",
                    version ?? "<null>");
            }
        }

        /// <summary>
        /// Returns the raw file text, or null when the file is missing or cannot be read. Read
        /// errors are logged only at debug level.
        /// </summary>
        private string GetPlannedUpdateVersion()
        {
            try
            {
                if (File.Exists(PlannedUpdateMarkerFilePath))
                {
                    return File.ReadAllText(PlannedUpdateMarkerFilePath);
                }
            }
            catch (Exception e)
            {
                logger.Debug(e, "Unable to load planned update version");
            }
            return null;
        }

        /// <summary>
        /// Affects only checks started after this call, since each check builds its own updater.
        /// </summary>
        public void OverrideVersion(Version version)
        {
            overrideVersion = version;
        }

        private string PersistId
        {
            get { return UpdateManagerPersistId; }
        }


        private string CategoryId
        {
            get { return null; }
        }


        ISettings ISettingsApplier.Settings
        {
            get { return settings; }
        }


        public void ApplySettings(UpdateManagerSettings set)
        {
            settings = set;
        }


        public UpdateManagerSettings Settings
        {
            get { return settings; }
        }


        /// <summary>
        /// Non-generic entry point from the settings framework. A value of another settings type
        /// fails the cast with InvalidCastException.
        /// </summary>
        public void ApplySettings(ISettings value)
        {
            ApplySettings((UpdateManagerSettings)value);
        }


        private void CloseLoginController()
        {
            windowManager.Get<ILoginController>().Close();
        }


        /// <summary>
        /// Runs when NetSparkle is about to exit for the installer. The marker is written first, so
        /// it exists even if shutdown fails. The application then exits without asking, and this
        /// thread waits for the main window's UI thread to end.
        /// </summary>
        private void OnSparkleAboutToExitForInstallerRun(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                SetPlannedUpdateVersion(latestAvailableUpdate);
                closeMinimizeManager.ExitApplication(dontAskOnExit: true);
                if (closeMinimizeManager.MainWindow != null &&
                    closeMinimizeManager.MainWindow.UIThread != null)
                {
                    closeMinimizeManager.MainWindow.UIThread.Thread.Join();
                }
                else
                {
                    CloseLoginController();
                }
            }
            catch (InvalidOperationException)
            {
                CloseLoginController();
            }
        }


        public event EventHandler BeginInterrupt;
        public event EventHandler EndInterrupt;


        private void RaiseBeginInterrupt()
        {
            if (BeginInterrupt != null)
            {
                BeginInterrupt(this, new EventArgs());
            }
        }

        private void RaiseEndInterrupt()
        {
            if (EndInterrupt != null)
            {
                EndInterrupt(this, new EventArgs());
            }
        }


        /// <summary>
        /// Both the non-generic and the generic SettingsApplier return this instance, which applies
        /// settings to itself.
        /// </summary>
        ISettingsApplier ISettingsAware.SettingsApplier
        {
            get { return this; }
        }

        public ISettingsApplier<UpdateManagerSettings> SettingsApplier
        {
            get { return this; }
        }
    }


    [FrontendSettingsType(typeof(UpdateManagerSettings))]
    public class UpdateManagerSettingsBackend : AbstractSettingsBackend,
                        IUpdateManagerSettingsBackend
    {
        /// <summary>
        /// Starts at the built-in site, but the frontend reads this value only after
        /// UpdateSiteHasValue is set.
        /// </summary>
        protected string updateSite = ServerManagerUrls.InitialUpdateSite;

        public UpdateManagerSettingsBackend() : base()
        { }


        public string UpdateSite
        {
            get { return updateSite; }
            set { updateSite = value; }
        }


        /// <summary>
        /// False by default, meaning the site is not set at this level, so the frontend falls back
        /// to the parent or the default.
        /// </summary>
        public bool UpdateSiteHasValue
        {
            get; set;
        }
    }


    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class UpdateManagerSettings : AbstractSettings,
                        IUpdateManagerSettingsFrontend
    {
        private readonly UpdateManagerSettingsBackend backend;

        private IUpdateManagerSettingsFrontend parent;


        public UpdateManagerSettings(UpdateManagerSettingsBackend backend) : base(backend)
        {
            this.backend = backend;
        }


        /// <summary>
        /// The parent must be another update-settings frontend. Any other value, including null,
        /// throws before base.Parent changes.
        /// </summary>
        public override ISettings Parent
        {
            get { return base.Parent; }
            set
            {
                if (!(value is IUpdateManagerSettingsFrontend))
                {
                    throw new InvalidOperationException(
                        "Parent for " + GetType().Name + " must implement IUpdateManagerSettingsFrontend interface.");
                }
                base.Parent = value;
                parent = value as IUpdateManagerSettingsFrontend;
            }
        }


        /// <summary>
        /// Resolves in order: this backend's value if set, then the parent's UpdateSite, then the
        /// built-in initial site. The setter always marks the value as set, so even an empty site
        /// overrides the parent, and then checks return CouldNotDetermine.
        /// </summary>
        public virtual string UpdateSite
        {
            get {
                if (backend.UpdateSiteHasValue)
                {
                    return backend.UpdateSite;
                }
                if (parent != null)
                {
                    return parent.UpdateSite;
                }
                return ServerManagerUrls.InitialUpdateSite;
            }
            set
            {
                backend.UpdateSite = value;
                backend.UpdateSiteHasValue = true;
            }
        }
    }


    public class UpdateManagerSettingsInstaller : ISettingsInstaller
    {
        public ISettings GetHardcodedDefaults(string persistId, Type windowType)
        {
            // Hardcoded defaults exist only for the UpdateManager persist id; any other id yields
            // null.
            switch (persistId)
            {
                case UpdateManager.UpdateManagerPersistId:
                    return SettingsWrapper.WrapBackend(new UpdateManagerSettingsBackend
                    {
                        PersistId = persistId
                    });

                default:
                    return null;
            }
        }
    }


    public class UpdateManagerSettingsInterfaceInstaller : ISettingsInterfaceInstaller
    {
        public readonly string UpdateManagerSettingsGroupTitle = Strings.T("Update");

        /// <summary>
        /// Places the group under the platform section, titled with the translated Update text, and
        /// shows the UpdateManager persist id as its item.
        /// </summary>
        public void SetUpSettingsGroup(IGroupSettingsObject settings, Type windowType)
        {
            settings
                .SetSectionName(SettingsSectionNames.PlatformSectionName)
                .SetGroupName(UpdateManagerSettingsGroupTitle)
                .ShowGroupItemId(UpdateManager.UpdateManagerPersistId);
        }


        public void BuildSettingPane(IEditorPane editorPane, ISettings settings, Type windowType)
        {
            // The cast throws InvalidCastException for settings of any other type. The single
            // string editor is bound to UpdateSite through the lambda.
            var cast = (UpdateManagerSettings)settings;
            editorPane.AddStringEditor(Strings.T("Update site"), cast, () => cast.UpdateSite);
        }
    }
}
