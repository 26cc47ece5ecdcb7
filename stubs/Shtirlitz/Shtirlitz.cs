// Stand-in for the Shtirlitz diagnostic report library, which no registry serves: written from the
// calls in this repository. Runs the reporters into a fresh folder, zips it and hands the archive to
// the senders.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using Shtirlitz.Archiver;
using Shtirlitz.Common;
using Shtirlitz.Reporter;
using Shtirlitz.Sender;

namespace Shtirlitz.Common
{
    /// <summary>Progress of one step, from 0 to 1.</summary>
    public delegate void SimpleProgressCallback(double progress);

    public static class SimpleProgressCallbackExtensions
    {
        public static void TryInvoke(this SimpleProgressCallback callback, double progress)
        {
            callback?.Invoke(progress);
        }
    }
}

namespace Shtirlitz.Reporter
{
    /// <summary>Writes its part of the report into files under rootPath.</summary>
    public interface IReporter
    {
        void Report(string rootPath, CancellationToken cancellationToken, SimpleProgressCallback progressCallback = null);
    }
}

namespace Shtirlitz.Archiver
{
    public interface IArchiver
    {
        void Archive(string rootPath, string archiveFilename, CancellationToken cancellationToken);
    }

    /// <summary>Packs the report folder into a zip file, replacing one of the same name.</summary>
    public class ZipArchiver : IArchiver
    {
        public void Archive(string rootPath, string archiveFilename, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            File.Delete(archiveFilename);
            ZipFile.CreateFromDirectory(rootPath, archiveFilename, CompressionLevel.Optimal, false);
        }
    }
}

namespace Shtirlitz.Sender
{
    public interface ISender
    {
        void Send(string archiveFilename, CancellationToken cancellationToken);
    }
}

namespace Shtirlitz
{
    public class Shtirlitz
    {
        private readonly List<IReporter> reporters;
        private readonly IArchiver archiver;
        private readonly List<ISender> senders;

        public Shtirlitz(IEnumerable<IReporter> reporters, IArchiver archiver, IEnumerable<ISender> senders)
        {
            this.reporters = new List<IReporter>(reporters);
            this.archiver = archiver;
            this.senders = new List<ISender>(senders);
        }

        /// <summary>
        /// Runs the report in the background: rootPath gets the folder the reporters write into,
        /// the task gives the archive's path (archiveFilename, or the folder's path plus ".zip").
        /// With deleteRoot the folder is removed afterwards, the archive is kept.
        /// </summary>
        public Task<string> Start(CancellationToken cancellationToken, out string rootPath, bool deleteRoot = true, string archiveFilename = null)
        {
            string root = rootPath = Path.Combine(Path.GetTempPath(), "Shtirlitz-" + Guid.NewGuid().ToString("N"));
            string archive = archiveFilename ?? root + ".zip";
            return Task.Run(() =>
            {
                Directory.CreateDirectory(root);
                try
                {
                    foreach (IReporter reporter in reporters)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        reporter.Report(root, cancellationToken);
                    }
                    archiver.Archive(root, archive, cancellationToken);
                    foreach (ISender sender in senders)
                        sender.Send(archive, cancellationToken);
                    return archive;
                }
                finally
                {
                    if (deleteRoot)
                        Directory.Delete(root, true);
                }
            }, cancellationToken);
        }
    }

    public static class ObjectNullExtensions
    {
        public static bool IsNull(this object value)
        {
            return value == null;
        }
    }
}
