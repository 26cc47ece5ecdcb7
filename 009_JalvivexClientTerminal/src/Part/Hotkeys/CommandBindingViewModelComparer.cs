/*
 * Orders command binding view models for a sortable list. The constructor turns the sort member
 * into a preset order when it starts with "~" and names Enabled, Events or Description. Any other
 * member takes the Additional path, which looks the stored member string up in each item's
 * ParametersDisplay.SortValue. Compare builds an ascending result and negates it for a descending
 * direction. The non-generic overload handles nulls and type checks before calling the typed one.
 */
namespace Jalvivex.ClientTerminal.Part.Hotkeys
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;

    public class CommandBindingViewModelComparer : IComparer<ICommandBindingViewModel>, IComparer
    {
        private readonly ListSortDirection direction;

        /// <summary>
        /// Holds the member string exactly as passed, including any leading "~"; only the local
        /// copy is stripped below.
        /// </summary>
        private readonly string member;

        private enum PresetMember
        {
            Enabled,
            Events,
            Description,
            Additional
        }

        private readonly PresetMember presetMember;

        public CommandBindingViewModelComparer(string member, ListSortDirection direction)
        {
            this.member = member;
            this.direction = direction;
            // Additional is the default, so a "~" name that matches no case below also ends up on
            // the SortValue path.
            this.presetMember = PresetMember.Additional;

            if (member.StartsWith("~"))
            {
                member = member.Substring(1);
                switch (member)
                {
                    case "Enabled":
                        this.presetMember = PresetMember.Enabled;
                        break;
                    case "Events":
                        this.presetMember = PresetMember.Events;
                        break;
                    case "Description":
                        this.presetMember = PresetMember.Description;
                        break;
                }
            }
        }

        public int Compare(ICommandBindingViewModel x, ICommandBindingViewModel y)
        {
            int result = 0;
            switch (presetMember)
            {
                case PresetMember.Enabled:
                    // bool.CompareTo puts false before true, so disabled commands come first in
                    // ascending order. Ties fall back to a culture-sensitive description
                    // comparison.
                    result = x.Enabled.CompareTo(y.Enabled);
                    if (result == 0)
                    {
                        result = string.Compare(x.Description, y.Description);
                    }

                    break;
                case PresetMember.Events:
                    throw new NotImplementedException("Sorting by shortcuts isn't implemented.");
                case PresetMember.Description:
                    // Commands that need no parameters (false) group before those that do, and
                    // each group is then ordered by description.
                    result = x.RequiresParameters.CompareTo(y.RequiresParameters);
                    if (result == 0)
                    {
                        result = string.Compare(x.Description, y.Description);
                    }

                    break;
                case PresetMember.Additional:
                    result = x.RequiresParameters.CompareTo(y.RequiresParameters);
                    if (result == 0)
                    {
                        // Items without a ParametersDisplay sort before items with one. When both
                        // lack it, the order falls back to an ordinal description comparison.
                        if (x.ParametersDisplay == null && y.ParametersDisplay == null)
                        {
                            result = string.CompareOrdinal(x.Description, y.Description);
                        }
                        else if (x.ParametersDisplay == null)
                        {
                            result = -1;
                        }
                        else if (y.ParametersDisplay == null)
                        {
                            result = 1;
                        }
                        else
                        {
                            var xValue = x.ParametersDisplay.SortValue[member];
                            var yValue = y.ParametersDisplay.SortValue[member];

                            try
                            {
                                // Comparer.Default needs the values to be comparable with each
                                // other. A failure is rethrown with both type names and values so
                                // the faulty column can be found.
                                result = Comparer.Default.Compare(xValue, yValue);
                            }
                            catch (Exception e)
                            {
                                throw new InvalidOperationException(
                                    "Comparing types " + (xValue == null ? "null" : xValue.GetType().Name) + " and " +
                                    (yValue == null ? "null" : yValue.GetType().Name) + " threw an exception. The values were `" +
                                    (xValue == null ? "null" : xValue.ToString()) + "` and `" + (yValue == null ? "null" : yValue.ToString()) +
                                    "`", e);
                            }
                        }
                    }

                    break;
            }

            if (direction == ListSortDirection.Descending)
            {
                // Reverses every case at once, for example 1 becomes -1, so the branches above
                // only ever compute ascending order.
                result = -result;
            }

            return result;
        }

        public int Compare(object x, object y)
        {
            // Reference-equal arguments, including two nulls, are equal, and a single null sorts
            // before any value.
            if (x == y) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            var xe = x as ICommandBindingViewModel;
            var ye = y as ICommandBindingViewModel;
            if (xe != null && ye != null)
            {
                return Compare(xe, ye);
            }

            // The error names the first argument that is not a command binding view model.
            throw new ArgumentException(
                this.GetType().Name + " supports only ICommandBindingViewModel arguments, not " +
                (xe == null ? x.GetType().Name : y.GetType().Name), xe == null ? nameof(x) : nameof(y));
        }
    }
}
