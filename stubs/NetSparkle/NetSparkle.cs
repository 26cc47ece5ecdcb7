// Stand-in for the NetSparkle updater library, which no registry serves: written from the calls in
// this repository. It reads the update feed (an appcast: items whose version is an attribute named
// "version") and shows the caller's update window for newer versions; it downloads and installs nothing.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Xml.Linq;
using NetSparkle.Interfaces;

namespace NetSparkle.Interfaces
{
    /// <summary>The update window.</summary>
    public interface INetSparkleForm
    {
        bool? ShowDialog();
    }

    /// <summary>The download progress window.</summary>
    public interface INetSparkleDownloadProgress
    {
    }

    public interface INetSparkleUIFactory
    {
        INetSparkleForm CreateSparkleForm(NetSparkleAppCastItem[] updates, Icon applicationIcon);
        INetSparkleDownloadProgress CreateProgressWindow(NetSparkleAppCastItem item, Icon applicationIcon);
        void ShowCannotDownloadAppcast(string appcastUrl);
        void ShowVersionIsUpToDate();
        void ShowVersionIsSkippedByUserRequest();
    }
}

namespace NetSparkle
{
    /// <summary>One version offered by the update feed.</summary>
    public class NetSparkleAppCastItem
    {
        public string Version { get; set; }
    }

    public class NetSparkleConfiguration
    {
        public string InstalledVersion { get; protected set; }
        public string SkipThisVersion { get; private set; }

        public void SetVersionToSkip(string version)
        {
            SkipThisVersion = version;
        }
    }

    /// <summary>The installed version is that of the reference assembly (the entry assembly when none is named).</summary>
    public class NetSparkleRegistryConfiguration : NetSparkleConfiguration
    {
        public NetSparkleRegistryConfiguration(string referenceAssembly)
        {
            Assembly assembly = referenceAssembly == null ? Assembly.GetEntryAssembly() : Assembly.Load(referenceAssembly);
            InstalledVersion = (assembly?.GetName().Version ?? new Version(0, 0)).ToString();
        }
    }

    /// <summary>Shows no windows of its own.</summary>
    public class DefaultNetSparkleUIFactory : INetSparkleUIFactory
    {
        public virtual INetSparkleForm CreateSparkleForm(NetSparkleAppCastItem[] updates, Icon applicationIcon)
        {
            return null;
        }

        public virtual INetSparkleDownloadProgress CreateProgressWindow(NetSparkleAppCastItem item, Icon applicationIcon)
        {
            return null;
        }

        public virtual void ShowCannotDownloadAppcast(string appcastUrl)
        {
        }

        public virtual void ShowVersionIsUpToDate()
        {
        }

        public virtual void ShowVersionIsSkippedByUserRequest()
        {
        }
    }

    public class Sparkle : IDisposable
    {
        public enum UpdateStatus
        {
            UpdateAvailable,
            UpdateNotAvailable,
            UserSkipped,
            CouldNotDetermine
        }

        private readonly string appcastUrl;
        private readonly Icon applicationIcon;
        private readonly INetSparkleUIFactory factory;

        public Sparkle(string appcastUrl, Icon applicationIcon, string referenceAssembly, INetSparkleUIFactory factory)
        {
            this.appcastUrl = appcastUrl;
            this.applicationIcon = applicationIcon;
            this.factory = factory;
            Configuration = new NetSparkleRegistryConfiguration(referenceAssembly);
        }

        public NetSparkleConfiguration Configuration { get; set; }

        /// <summary>Raised before the application would exit to run an installer; the stand-in runs none.</summary>
        public event CancelEventHandler AboutToExitForInstallerRun;

        public NetSparkleConfiguration GetApplicationConfig()
        {
            return Configuration;
        }

        public UpdateStatus GetUpdateStatus(NetSparkleConfiguration config, out NetSparkleAppCastItem[] latestVersions)
        {
            latestVersions = new NetSparkleAppCastItem[0];
            XDocument feed;
            try
            {
                using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                    feed = XDocument.Parse(http.GetStringAsync(appcastUrl).GetAwaiter().GetResult());
            }
            catch (Exception)
            {
                factory?.ShowCannotDownloadAppcast(appcastUrl);
                return UpdateStatus.CouldNotDetermine;
            }
            // The versions newer than the installed one, newest first.
            var installed = new Version(config.InstalledVersion);
            latestVersions = feed.Descendants().Where(e => e.Name.LocalName == "item")
                .Select(item => item.DescendantsAndSelf().Attributes().FirstOrDefault(a => a.Name.LocalName == "version")?.Value)
                .Where(v => Version.TryParse(v, out var version) && version > installed)
                .OrderByDescending(v => new Version(v)).Select(v => new NetSparkleAppCastItem { Version = v }).ToArray();
            if (latestVersions.Length == 0)
            {
                factory?.ShowVersionIsUpToDate();
                return UpdateStatus.UpdateNotAvailable;
            }
            if (latestVersions[0].Version == config.SkipThisVersion)
            {
                factory?.ShowVersionIsSkippedByUserRequest();
                return UpdateStatus.UserSkipped;
            }
            return UpdateStatus.UpdateAvailable;
        }

        /// <summary>Shows the caller's update window; the stand-in downloads nothing.</summary>
        public void ShowUpdateNeededUI(NetSparkleAppCastItem[] updates, bool isUpdateAlreadyDownloaded)
        {
            factory?.CreateSparkleForm(updates, applicationIcon)?.ShowDialog();
        }

        protected virtual string GetInstallerCommand(string downloadFileName)
        {
            return "\"" + downloadFileName + "\"";
        }

        public void Dispose()
        {
        }
    }
}
