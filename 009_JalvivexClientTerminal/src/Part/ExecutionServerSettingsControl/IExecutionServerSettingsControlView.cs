/*
 * Declares the three file kinds, each with a default display name, and a disposable view that
 * exposes its settings view model.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsControl
{
    public enum FileTypeParameter
    {
        [Common.Utils.UniversalDisplayName]
        Locates,
        [Common.Utils.UniversalDisplayName]
        ETB,
        [Common.Utils.UniversalDisplayName]
        LowADV
    }

    public interface IExecutionServerSettingsControlView : IDisposable
    {
        ExecutionServerSettingsControlViewModel ViewModel { get; }
    }
}
