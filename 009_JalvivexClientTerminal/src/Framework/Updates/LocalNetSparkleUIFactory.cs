/*
 * Gives NetSparkle windows tied to one owner handle. The update prompt comes from UpdateWindow and
 * the download progress from DownloadWindow, and both get the handle. The notices for an
 * up-to-date version, a skipped version and a failed appcast download are suppressed.
 */
using System;
using System.Drawing;
using NetSparkle;
using NetSparkle.Interfaces;

namespace Jalvivex.ClientTerminal.Framework.Updates
{
    public class LocalNetSparkleUIFactory : NetSparkle.DefaultNetSparkleUIFactory
    {
        /// <summary>
        /// Stored once and handed to both windows this factory creates.
        /// </summary>
        private readonly IntPtr ownerWindowHandle;


        public LocalNetSparkleUIFactory(IntPtr ownerWindowHandle)
        {
            this.ownerWindowHandle = ownerWindowHandle;
        }


        public override void ShowCannotDownloadAppcast(string appcastUrl)
        {
            // do nothing
        }

        public override void ShowVersionIsUpToDate()
        {
            // do nothing
        }

        public override void ShowVersionIsSkippedByUserRequest()
        {
            // do nothing
        }

        /// <summary>
        /// The icon argument is ignored; the window gets only the update items and the owner
        /// handle.
        /// </summary>
        public override INetSparkleForm CreateSparkleForm(NetSparkleAppCastItem[] updates, Icon applicationIcon)
        {
            return UpdateWindow.Create(updates, ownerWindowHandle);
        }

        public override INetSparkleDownloadProgress CreateProgressWindow(NetSparkleAppCastItem item, Icon applicationIcon)
        {
            return DownloadWindow.Create(item, ownerWindowHandle);
        }
    }
}
