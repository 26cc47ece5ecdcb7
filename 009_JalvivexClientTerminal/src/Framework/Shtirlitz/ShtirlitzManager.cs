/*
 * When the server manager sends a ShtirlitzReportRequest, runs the Shtirlitz pipeline of
 * reporters, archiver and senders to write a zip named after the request id into a reports folder
 * under the roaming application data. A background thread uploads every zip in that folder to the
 * server manager's upload site and deletes each one once the reply reports success. The thread
 * waits on an AutoResetEvent, which is signalled at creation, on each server login the base
 * listener reports, after a report is generated, and on Dispose. Failed or canceled generation is
 * answered to the server manager as Failed, and requests from other senders are refused. Zips that
 * are not uploaded stay on disk and are tried again at the next wake-up.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientTerminal.Service;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Shtirlitz;
using Jalvivex.Common.Utils;
using NLog;
using Newtonsoft.Json;
using Shtirlitz.Archiver;
using Shtirlitz.Reporter;
using Shtirlitz.Sender;

namespace Jalvivex.ClientTerminal.Framework.Shtirlitz
{
    /// <summary>
    /// Sends diagnostic data (logs, layouts) to the assimilated Shtirlitz service if necessary.
    /// </summary>
    public class ShtirlitzManager : ServerLoggedInListener, IMessageHandler<ShtirlitzReportRequest> {
        public const string ShtirlitzManagerPersistId = "ShtirlitzManager";

        /// <summary>
        /// Reports will be backuped until successful send in this directory.
        /// </summary>
        private const string ReportsDir = "reports";

        /// <summary>
        /// Used to perform desire of assimilated Shtirlitz.
        /// </summary>
        private readonly IBus bus;
        private readonly IList<IReporter> reporters;
        private readonly IList<ISender> senders;
        private readonly IArchiver archiver;
        private readonly ServerManagerUrls serverManagerUrls;
        private readonly IServersMultiplexor serversMultiplexor;

        /// <summary>
        /// The absolute reports folder, fixed in the constructor and shared by the request handler,
        /// which writes zips, and the upload thread, which reads and deletes them.
        /// </summary>
        private readonly string reportsDirFull;

        /// <summary>
        /// Try to send reports every time a server logs in using this thread.
        /// </summary>
        private readonly Thread reportSender;
        /// <summary>
        /// It starts signalled, so the upload thread checks for reports left over from earlier runs
        /// as soon as it starts.
        /// </summary>
        private readonly AutoResetEvent reportSenderSync = new AutoResetEvent(true);
        /// <summary>
        /// Set by Dispose; the loop sees it only after its next wake-up, which is why Dispose also
        /// signals the event.
        /// </summary>
        private bool stopping;

        public ShtirlitzManager(IBus bus, IServersMultiplexor serversMultiplexor,
            IEnumerable<IReporter> reporters, IEnumerable<ISender> senders, IArchiver archiver, ServerManagerUrls serverManagerUrls)
            : base(serversMultiplexor, new[] { "ServerManager" })
        {
            this.bus = bus;
            this.archiver = archiver;
            this.reporters = new List<IReporter>(reporters);
            this.senders = new List<ISender>(senders);
            this.serverManagerUrls = serverManagerUrls;
            this.serversMultiplexor = serversMultiplexor;
            this.reportsDirFull = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "JalvivexTerminal", ReportsDir);
            // A background thread does not keep the process alive, and its low priority keeps
            // uploads behind the UI.
            reportSender = new Thread(ReportUploadLoop) {
                IsBackground = true,
                Name = GetType().Name + " report sender",
                Priority = ThreadPriority.BelowNormal
            };
            reportSender.Start();

            // The subscription comes last, so a request cannot arrive before the upload thread is
            // running.
            bus.Subscribe(this);
        }

        /// <summary>
        /// Join waits for any upload in progress to finish, because the loop exits only after
        /// SendReport returns.
        /// </summary>
        public override void Dispose() {
            base.Dispose();
            bus.Unsubscribe(this);
            stopping = true;
            reportSenderSync.Set();
            reportSender.Join();
        }

        protected override void HandleServerLoggedIn(string serverChannelName, IList<string> capabilities) {
            reportSenderSync.Set();
        }

        private global::Shtirlitz.Shtirlitz CreateReporter() {
            return new global::Shtirlitz.Shtirlitz(reporters, archiver, senders);
        }

        public string PersistId { get { return ShtirlitzManagerPersistId; } }

        public string CategoryId {
            get { return null; }
        }

        /// <summary>
        /// Requests not coming from the server manager get a Failed reply to the sender and
        /// produce no report.
        /// </summary>
        public void Handle(ShtirlitzReportRequest message, IDictionary<string, string[]> headers) {
            if (!BusPredicates.IsFrom(headers, "ServerManager")) {
                // The refusal goes to the requester named in the "from" header, not to the server
                // manager.
                bus.SendTo(new ShtirlitzReportResponse {
                    RequestId = message.RequestId,
                    ResultType = RequestResultType.Failed,
                    ResultDescription = new LocalizedString { Format = "Only server manager can request diagnostic snapshots." } },
                    headers["from"][0]);
                return;
            }

            if (!Directory.Exists(reportsDirFull))
                Directory.CreateDirectory(reportsDirFull);

            string shtirlitzName;
            // The zip is named RequestId plus ".zip", and SendReport later parses that file name
            // as a Guid to build the upload URL.
            CreateReporter().Start(CancellationToken.None, out shtirlitzName, true,
                Path.Combine(reportsDirFull,
                    message.RequestId.ToString() + "." + "zip"))
                .ContinueWith(t => OnReportGenerated(t, message));
        }

        /// <summary>
        /// Success sends no reply here; it only wakes the upload thread to send the new zip.
        /// </summary>
        private void OnReportGenerated(Task<string> task, ShtirlitzReportRequest message) {
            if (task.IsCanceled || task.IsFaulted) {
                bus.SendTo(new ShtirlitzReportResponse {
                    RequestId = message.RequestId,
                    ResultDescription = new LocalizedString {
                        Format = task.IsFaulted
                            ? "Report generation failed with error"
                            : "Report generation was canceled"
                    },
                    ResultType = RequestResultType.Failed
                }, "ServerManager");
                return;
            }
            reportSenderSync.Set();
        }

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private void ReportUploadLoop() {
            while (!stopping) {
                reportSenderSync.WaitOne();
                logger.Debug("Check reports to send");
                string[] files = null;
                // Listing errors count as nothing to send, and the loop waits for the next signal.
                try {
                    if (Directory.Exists(reportsDirFull))
                        files = Directory.GetFiles(reportsDirFull, "*." + "zip");
                }
                catch {
                    files = null;
                }
                if (files == null) continue;
                if (files.Length == 0) continue;
                // Files are sent one by one on this thread, so a slow upload delays the rest.
                foreach (var file in files)
                    SendReport(file);
            }
        }

        /// <summary>
        /// Maps the upload site's JSON fields "result" and "message"; with OptIn, only properties
        /// marked JsonProperty take part.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        private class OperationResponse {
            [JsonProperty("result")]
            public bool Success { get; private set; }
            [JsonProperty("message")]
            public string Comment { get; private set; }

            public OperationResponse(bool success, string comment) {
                Success = success;
                Comment = comment;
            }
        }

        private void SendReport(string file) {
            // With no server manager known, the file stays on disk for a later wake-up.
            if (serversMultiplexor.ServerManagerInfo == null)
                return;
            var desc = Path.GetFileNameWithoutExtension(file);
            Guid reportGuid;
            // A zip whose name is not a Guid is never uploaded or deleted, so this warning repeats
            // on every wake-up.
            if (!Guid.TryParse(desc, out reportGuid)) {
                logger.Warn("Cannot parse Shtirlitz GUID {0}", desc);
                return;
            }
            logger.Debug("Sending report {0}", desc);
            string url = serverManagerUrls.ShtirlitzUploadSite + "/" + reportGuid;
            try {
                using (var client = new WebClient()) {
                    byte[] buf = client.UploadFile(url, file);
                    var responseJson = client.Encoding.GetString(buf);
                    OperationResponse response;
                    try {
                        response = JsonConvert.DeserializeObject<OperationResponse>(responseJson);
                    }
                    catch (JsonReaderException e) {
                        logger.Warn("Cannot parse upload response {0} {1}",
                            responseJson, e);
                        return;
                    }
                    // A reply reporting failure keeps the file, so it is retried next time.
                    if (!response.Success) {
                        logger.Warn("Report upload failed with reason {0}",
                            response.Comment);
                        return;
                    }
                }
                // Deletion follows only a parsed reply that reports success, and any exception it
                // throws lands in the catch below.
                File.Delete(file);
            }
            catch (Exception e) {
                // Every other error is logged and swallowed, keeping the loop alive and the file
                // in place.
                logger.Warn(e, "Exception while uploading report to the server at URL {0}", url);
            }
        }
    }
}
