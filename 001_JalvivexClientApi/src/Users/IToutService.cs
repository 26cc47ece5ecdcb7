/*
 * Controls whether a top-up account button is shown, performs the top-up, and signals when that
 * policy changes.
 */
using System;

namespace Jalvivex.ClientApi.Users
{
    public interface IToutService
    {
        event EventHandler OnToutPoliticsChanged;
        bool ShowTopUpAccountButton { get; }
        void TopUpAccount();
    }
}
