/*
 * Marks a class, and through inheritance its subclasses, as a member of one or more named
 * sequences that NamedSequencer selects by name.
 */
using System;

namespace Jalvivex.Common.Sequencing
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class PartOfSequenceAttribute : Attribute
    {
        public string SequenceName { get; set; }
        public PartOfSequenceAttribute(string sequenceName)
        {
            SequenceName = sequenceName;
        }
    }
}
