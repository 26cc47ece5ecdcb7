/*
 * Builds and recognizes the InvalidOperationException that signals a send on a closed connection,
 * matching it by message prefix.
 */
using System;

namespace Jalvivex.Common.Transport.Tcp
{
    public static class SocketSlimAddons
    {
        private const string CantSendDataToClosedSocketMessage = "Cannot send data on closed connection";
        private const string CantSendDataToClosedSocketMessage2 = "Can't send the data into socket which isn't open";

        public static bool IsCantSendDataToClosedSocket(this Exception e)
        {
            // The match uses StartsWith against either known text, so a message with a detail
            // suffix after one of these prefixes, such as the one produced below, still matches.
            return e is InvalidOperationException && (e.Message.StartsWith(CantSendDataToClosedSocketMessage) || e.Message.StartsWith(CantSendDataToClosedSocketMessage2));
        }

        public static Exception GenerateCantSendDataToClosedSocketException(string message)
        {
            // The message is the first known prefix followed by ": " and the caller's detail, so
            // IsCantSendDataToClosedSocket recognizes it.
            return new InvalidOperationException(CantSendDataToClosedSocketMessage + ": " + message);
        }
    }
}
