/*
 * Displays a command's parameters. Parameters holds the parameters object. Display gives a string
 * for each string key, and SortValue gives an object for each key. SetUpPropertyCollection
 * receives the collection that lists the properties. The type notifies property changes and is
 * disposable.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Jalvivex.Common.Utils.IndexProperty;
using JetBrains.Annotations;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands
{
    public interface ICommandParametersDisplay : INotifyPropertyChanged, IDisposable
    {
        [UsedImplicitly]
        ICommandParameters Parameters { get; set; }

        IIndexProperty<string, string> Display { get; }
        IIndexProperty<object, string> SortValue { get; }

        void SetUpPropertyCollection(IParametersPropertyCollection collection);
    }
}
