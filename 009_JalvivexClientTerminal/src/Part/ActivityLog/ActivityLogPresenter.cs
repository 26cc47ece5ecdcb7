/*
 * Shows the client's activity log in a managed window and keeps it current. When the view loads,
 * the writer's existing records are copied into the model, a background poller thread is started,
 * and the presenter subscribes to new records. Each new record is queued under a lock on the
 * model's collection, and the poller moves queued messages into that collection every 200 ms. When
 * the view is destroyed, the subscription is dropped, the poller is stopped and joined, and the
 * view is detached. Settings reach the view through a simple applier that forwards only the new
 * settings.
 */
namespace Jalvivex.ClientTerminal.Part.ActivityLog
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Forms;

    using NLog;

    using Jalvivex.ClientApi.ActivityLogger;
    using Jalvivex.ClientTerminal.Framework.Hotkeys;
    using Jalvivex.ClientTerminal.Framework.Manager;
    using Jalvivex.ClientTerminal.Framework.Manager.Views;
    using Jalvivex.ClientTerminal.Framework.Menu;
    using Jalvivex.ClientTerminal.Framework.Menu.Preset;
    using Jalvivex.ClientTerminal.Framework.Settings;
    using Jalvivex.ClientTerminal.Framework.Settings.Applier;
    using Jalvivex.ClientTerminal.Part.Settings;

    [MenuWindow(
        AllowCreation = false,
        GroupCaption = "T(Activity Lo_g)",
        MenuName = "T(_Windows)",
        MenuPosition = 3,
        GroupPosition = 9,
        ForceSeprator = true,
        ShowCreated = false,
        PresetInstaller = typeof(ActivityLogPresetInstaller))]
    [SettingsInstallerType(typeof(ActivityLogSettingsInterfaceInstaller))]
    [SettingsInterfaceInstallerType(typeof(ActivityLogSettingsInterfaceInstaller))]
    public class ActivityLogPresenter : ManagedPresenterBase, IActivityLogObserver, ISettingsAwareWindow<ActivityLogSettings>, IMenuWindow
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        public const string ActivityLogPersistentId = "ActivityLog";
        private readonly SimpleSettingsApplier<ActivityLogSettings> settingsApplier;
        private readonly IActivityLogWriter logWriter;
        private readonly ActivityLogModel model;
        private readonly IActivityFormView view;
        /// <summary>
        /// Holds messages received from the writer but not yet moved into the model. It is guarded
        /// by the lock on model.LogMessages, which the poller shares.
        /// </summary>
        private readonly List<ActivityLogMessage> queueMessages;
        /// <summary>
        /// Created in the constructor but started only in HandleViewLoaded. As a background thread
        /// it does not keep the process alive.
        /// </summary>
        private readonly Thread queueThread;
        /// <summary>
        /// Loop flag for the poller: false keeps it running, and HandleViewDestroyed sets it to
        /// true to end the loop before joining.
        /// </summary>
        private bool isDisposed;

        public ActivityLogPresenter(
            ActivityLogModel model,
            IActivityLogWriter logWriter,
            IActivityFormView view,
            IHotkeyManager hotkeyManager) : base(view, null, hotkeyManager)
        {
            this.model = model;
            this.logWriter = logWriter;
            this.view = view;
            this.settingsApplier = new SimpleSettingsApplier<ActivityLogSettings>(this.ApplySettings);
            queueMessages = new List<ActivityLogMessage>();
            queueThread = new Thread(CheckMessageQueue) { Name = "ActivityLog poller", IsBackground = true };
            view.Attach(this, model);
        }

        private void ApplySettings(ActivityLogSettings oldSettings, ActivityLogSettings newSettings)
        {
            view.ApplySettings(newSettings);
        }

        private void OnLogRecordAdded(ActivityLogMessage activityLogMessage)
        {
            logger.Info("Writing log message '{0}' with type {1}", activityLogMessage.Text, activityLogMessage.Type);
            // Raised on the writer's thread, so the message is handed to the poller under the
            // lock it drains with, instead of changing the bound collection here.
            lock (model.LogMessages)
                queueMessages.Add(activityLogMessage);
        }

        private void CheckMessageQueue()
        {
            while (!isDisposed)
            {
                lock (model.LogMessages)
                {
                    // Each queued message goes to index 0, so a batch holding A then B leaves B
                    // above A at the top of the list.
                    foreach (ActivityLogMessage message in queueMessages)
                        model.LogMessages.Insert(0, message);
                    queueMessages.Clear();
                }

                Thread.Sleep(200);
            }
        }

        public override string Caption
        {
            get { return "Activity Log"; }
        }

        public override string WindowType
        {
            get { return null; }
        }

        public override event EventHandler CaptionChanged;

        public void HandleViewLoaded()
        {
            // Every existing record is inserted at index 0, so the list ends up in the reverse of
            // the order Records yields them.
            foreach (var message in logWriter.Records)
            {
                model.LogMessages.Insert(0, message);
            }

            // The poller is started before subscribing, so anything OnLogRecordAdded queues is
            // drained from the first cycle on.
            isDisposed = false;
            queueThread.Start();
            logWriter.LogRecordAdded += OnLogRecordAdded;
        }

        protected override void HandleViewDestroyed()
        {
            // Unsubscribing first stops new messages from being queued before the poller is
            // stopped.
            logWriter.LogRecordAdded -= OnLogRecordAdded;

            if (queueThread != null && queueThread.IsAlive)
            {
                isDisposed = true;
                // Join blocks until the poller sees the flag, which can take up to one 200 ms
                // sleep.
                queueThread.Join();
            }

            view.Detach();

            base.HandleViewDestroyed();
        }

        public string PersistId
        {
            get { return ActivityLogPersistentId; }
        }

        public string CategoryId
        {
            get { return null; }
        }

        public event EventHandler<SettingsIdChangedEventArgs> CategoryChanged;
        public event EventHandler<SettingsIdChangedEventArgs> PersistIdChanged;

        /// <summary>
        /// Returns true for any parameters.
        /// </summary>
        public override bool IsSame(Dictionary<string, object> parameters)
        {
            return true;
        }

        public override object[] Additional
        {
            // Builds a new array of the view and the model on each read.
            get { return new object[] { view, model }; }
        }

        ISettingsApplier ISettingsAware.SettingsApplier
        {
            get { return this.settingsApplier; }
        }

        public ISettingsApplier<ActivityLogSettings> SettingsApplier
        {
            get { return this.settingsApplier; }
        }
    }
}
