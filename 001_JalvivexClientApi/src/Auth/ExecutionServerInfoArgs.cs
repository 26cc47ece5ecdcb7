/*
 * Event argument pairing a market with an execution server login; both are fixed at construction
 * and ToString renders them as "Market: …, ServerLogin: …" for logging.
 */
using System;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Auth
{
    public class ExecutionServerInfoArgs: EventArgs
    {
        public ExecutionServerInfoArgs(MajorMarkets market, string serverLogin)
        {
            Market = market;
            ServerLogin = serverLogin;
        }

        public MajorMarkets Market { get; }

        public string ServerLogin { get; }

        public override string ToString()
        {
            return $"{nameof(Market)}: {Market}, {nameof(ServerLogin)}: {ServerLogin}";
        }
    }
}
