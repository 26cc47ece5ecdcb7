/*
 * Runs an ICommand's Execute on a background thread once every provider in the named sequence has
 * signalled.
 */
using Jalvivex.Common.Utils;

namespace Jalvivex.Common.Sequencing
{
    public class NamedCommandSequencer : NamedSequencer
    {
        public NamedCommandSequencer(string sequenceName, ICommand commandToExecute, params IWorkFinishedHandleProvider[] theseEvents) : base(sequenceName, () => commandToExecute.Execute(), theseEvents)
        {
        }
    }
}
