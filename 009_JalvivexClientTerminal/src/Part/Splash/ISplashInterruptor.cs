/*
 * Source of paired begin and end interrupt events, both typed as plain EventHandler.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.Splash {
  public interface ISplashInterruptor {
    event EventHandler BeginInterrupt;
    event EventHandler EndInterrupt;
  }
}
