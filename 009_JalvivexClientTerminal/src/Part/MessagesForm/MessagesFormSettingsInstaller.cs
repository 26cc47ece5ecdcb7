/*
 * Supplies the built-in default settings for the Messages window: a backend with default window
 * position, wrapped for use, or null when no persist id is given.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.MessagesForm
{
    [SuppressMessage("ReSharper", "RedundantStringFormatCall"), SuppressMessage("ReSharper", "RedundantNameQualifier")]
    public class MessagesFormSettingsInstaller: ISettingsInstaller
    {
        public ISettings GetHardcodedDefaults(String persistId, Type windowType)
        {
            // Without a persist id there is nothing to key the settings on, so no defaults are
            // produced.
            if (persistId == null)
            {
                return null;
            }

            // Conversation and filter are left unset here, so their HasValue flags stay false and
            // reads fall through to a parent or the empty default.
            return new MessagesFormSettingsBackend
                {
                    PersistId = persistId,
                    WindowSettings = WindowPositionSettingsExtensions.CreateDefault(),
                }.WrapBackend();
        }
    }
}
