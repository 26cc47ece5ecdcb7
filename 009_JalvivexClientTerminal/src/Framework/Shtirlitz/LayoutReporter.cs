/*
 * Shtirlitz reporter that copies the terminal's layout settings files (settings.xml and its .bak
 * and .default variants) from the settings directory into a "layout" folder under the report root.
 * Copies that fail are retried after a short pause, and progress is reported as the fraction of
 * files copied.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Shtirlitz.Common;
using Shtirlitz.Reporter;

namespace Jalvivex.ClientTerminal.Framework.Shtirlitz {
    public class LayoutReporter : IReporter {
        private const int MaxRetriesCount = 5;

        public void Report(string rootPath, CancellationToken cancellationToken, SimpleProgressCallback progressCallback = null) {
            Regex fileNamesRegex = new Regex(@"^settings.xml(\.(bak|default))?$");
            string[] layoutFilePaths = Directory.GetFiles(global::Jalvivex.ClientTerminal.Program.SettingsDirPath)
                .Where(s => fileNamesRegex.IsMatch(Path.GetFileName(s))).ToArray();
            var layoutPath = Path.Combine(rootPath, "layout");
            if (!Directory.Exists(layoutPath))
                Directory.CreateDirectory(layoutPath);
            // A single retry counter is shared across files and is reset only after a successful
            // copy.
            int attempt = 0;
            for (int i = 0; i < layoutFilePaths.Length; i++) {
                var fileName = layoutFilePaths[i];
                try {
                    // File.Copy without overwrite throws if the target already exists, and that
                    // goes through the same retry path.
                    File.Copy(fileName, Path.Combine(layoutPath, Path.GetFileName(fileName)));
                }
                catch {
                    // With MaxRetriesCount 5, a file gets its first attempt plus six retries; the
                    // seventh failure skips it, because i is not decremented on that path.
                    if (attempt++ > MaxRetriesCount)
                        continue;
                    Thread.Sleep(50);
                    // Decrementing i makes the loop retry the same file.
                    i--;
                    continue;
                }
                attempt = 0;
                // Cancellation is checked only after a successful copy.
                cancellationToken.ThrowIfCancellationRequested();
                progressCallback.TryInvoke((i + 1) / (double) layoutFilePaths.Length);
            }
        }

        public double Weight {
            get { return 1; }
        }

        public string Name {
            get { return "save layout"; }
        }
    }
}
