/*
 * Builds a sequencer for one named sequence. From the given providers it keeps those whose class
 * carries a PartOfSequence attribute with that exact name, and takes each kept provider's
 * WorkFinishedEvent. The base class then waits for all of those events before running the action.
 * Name matching is case-sensitive string equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;

namespace Jalvivex.Common.Sequencing
{
    public class NamedSequencer : SequencerBase
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly string sequenceName;
        private readonly IWorkFinishedHandleProvider[] providers;

        public string SequenceName
        {
            get { return sequenceName; }
        }

        /// <summary>
        /// Keeps only providers whose type, or a base type, carries PartOfSequence with exactly
        /// this name. Each provider is added at most once.
        /// </summary>
        private static IWorkFinishedHandleProvider[] SelectProvidersBySequenceName(string name, params IWorkFinishedHandleProvider[] eventProviders)
        {
            var providersList = new List<IWorkFinishedHandleProvider>();
            foreach (var provider in eventProviders)
            {
                // Passing true includes attributes inherited from base classes, and a type may
                // carry several attributes, so it can belong to more than one sequence.
                var attribs = provider.GetType().GetCustomAttributes(typeof(PartOfSequenceAttribute), true);
                // Providers with no PartOfSequence attribute are skipped without being logged.
                if (attribs.Length == 0)
                    continue;
                logger.Trace("Sequence {0} provider type: {1}", name, provider.GetType().Name);
                if (attribs.Cast<PartOfSequenceAttribute>().Any(attrib => attrib.SequenceName == name) && !providersList.Contains(provider))
                {
                    providersList.Add(provider);
                }
            }
            return providersList.ToArray();
        }

        /// <summary>
        /// If no provider matches the name, the event list is empty and the base constructor throws
        /// ArgumentException.
        /// </summary>
        public NamedSequencer(string sequenceName, Action runAfter, params IWorkFinishedHandleProvider[] theseEvents)
            : base(runAfter, SelectProvidersBySequenceName(sequenceName, theseEvents).Select(p => p.WorkFinishedEvent).ToArray())
        {
            this.sequenceName = sequenceName;
        }
    }
}
