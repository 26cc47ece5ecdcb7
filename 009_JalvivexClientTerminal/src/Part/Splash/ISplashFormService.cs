/*
 * Splash screen service. PossibleInteractionBlock returns an IDisposable, so callers can scope it
 * with using, and its interruptor defaults to null.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.Splash {
  public interface ISplashFormService {
    void Show();
    void Close();
    void SetActionText(string action);
    IDisposable PossibleInteractionBlock(ISplashInterruptor interruptor = null);
  }
}
