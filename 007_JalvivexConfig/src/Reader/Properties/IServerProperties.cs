/*
 * Writable server settings: listen port, outgoing queue limit and overfull behavior, and the
 * KickUnknownAfter span, which DummyServerSettingsReader defaults to one minute.
 */
using Jalvivex.Config.Enums;
using System;

namespace Jalvivex.Config.Reader.Properties
{
    public interface IServerProperties
    {
        int ListenPort { get; set; }

        OutgoingOverfullBehavior OverfullBehavior { get; set; }

        int MaxOutgoingQueueLength { get; set; }

        TimeSpan KickUnknownAfter { get; set; }
    }
}
