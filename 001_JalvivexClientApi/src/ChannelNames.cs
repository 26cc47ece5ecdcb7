/*
 * Holds the bus channel names used by the client API and converts between a general name and a
 * server-specific one of the form name@address:port. GenerateSpecificChannelName builds the
 * specific form and GeneralChannelName strips it back. The IsFrom helpers pass a fixed channel
 * name to BusPredicates.IsFrom to test message headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Transport.Bus;

namespace Jalvivex.ClientApi
{
    public class ChannelNames
    {
        public const string LinkerChannel = "Linker";
        public const string ServerManagerChannelName = "ServerManager";
        public const string DataServerChannel = "DataServer";
        public const string ExecutionServerChannel = "ExecutionServer";
        public const string FilterServerChannel = "FilterServer";
        public const string MessagingServerChannel = "MessagingServer";
        public const string MetricsServerChannel = "MetricsServer";
        public const string SpecificChannelSeparator = "@";

        private const string DataServerChannelPrefix = DataServerChannel + SpecificChannelSeparator;

        public static string GenerateSpecificChannelName(string channelName, string address, int port)
        {
            return $"{channelName}{SpecificChannelSeparator}{address}:{port}";
        }

        public static string GeneralChannelName(string channelName)
        {
            return channelName.Split(new[] { SpecificChannelSeparator }, 2, StringSplitOptions.None).FirstOrDefault();
        }

        public static bool IsFromServerManager(IDictionary<string, string[]> headers)
        {
            return BusPredicates.IsFrom(headers, ServerManagerChannelName);
        }

        public static bool IsFromDataServer(IDictionary<string, string[]> headers)
        {
            return BusPredicates.IsFrom(headers, DataServerChannel);
        }

        public static bool IsFromExeServer(IDictionary<string, string[]> headers)
        {
            return BusPredicates.IsFrom(headers, ExecutionServerChannel);
        }
    }
}
