/*
 * Pairs a read-only server description with a market value; both are set once in the constructor
 * and cannot be changed afterwards.
 */
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Timers;
using Jalvivex.ClientApi.Auth;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Castle.Core;
using Castle.DynamicProxy;

namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsControl
{
    public class ServerWithMarket
    {
        public ServerWithMarket(ReadOnlyServerInfo server, MajorMarkets market)
        {
            Server = server;
            Market = market;
        }

        public ReadOnlyServerInfo Server { get; }

        public MajorMarkets Market { get; }
    }
}
