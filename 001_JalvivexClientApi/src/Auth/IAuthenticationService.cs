/*
 * Contract for logging a user in under a trading mode, with an optional code, and reporting the
 * outcome as an AuthenticationResult.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using System;

namespace Jalvivex.ClientApi.Auth
{
    public interface IAuthenticationService
    {
        string ApplicationVersion { set; }
        Product Product { get; set; }

        AuthenticationResult Authorize(string userName, string password, TradingMode tradingMode, string code = null);

        string UncertainLogin { get; }

        event EventHandler ServerManagerLoggedIn;
    }
}
