/*
 * Checks for updates against an owner window handle and returns NetSparkle's UpdateStatus; it also
 * accepts a Version override.
 */
using System;
using Jalvivex.ClientTerminal.Part.Splash;
using static NetSparkle.Sparkle;

namespace Jalvivex.ClientTerminal.Framework.Updates {
    public interface IUpdateManager : ISplashInterruptor {
        UpdateStatus CheckForUpdates (IntPtr ownerWindowHandle, bool ignoreUserSkipped = false);
        void OverrideVersion (Version version);
    }
}
