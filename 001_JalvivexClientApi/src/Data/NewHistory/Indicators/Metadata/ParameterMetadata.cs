/*
 * Immutable description of one indicator parameter: a key, a display name and a constraint, stored
 * as given with no null checks.
 */
using System;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata
{

    public class ParameterMetadata
    {
        private readonly String key;
        private readonly String displayName;
        private readonly IParameterConstraint constraint;

        public ParameterMetadata(String key, String displayName, IParameterConstraint constraint)
        {
            this.key = key;
            this.displayName = displayName;
            this.constraint = constraint;
        }

        public String Key { get { return key; } }
        public String DisplayName { get { return displayName; } }
        public IParameterConstraint Constraint { get { return constraint; } }

        public override String ToString()
        {
            // With key and name "Maximum" this gives (k 'Maximum', dn 'Maximum', c '…'), where c
            // is the constraint's own ToString, or empty when the constraint is null.
            return String.Format("(k '{0}', dn '{1}', c '{2}')", key, DisplayName, Constraint);
        }
    }
}
