/*
 * Supplies a fixed 90-second heartbeat timeout through IHeartBeatConfig.
 */
using System;
using Jalvivex.Common.Service.HeartBeat;

namespace Jalvivex.ClientApi.Service
{
    public class HeartBeatConfig : IHeartBeatConfig
    {
        public TimeSpan HeartbeatTimeout { get; } = TimeSpan.FromSeconds(90);
    }
}
