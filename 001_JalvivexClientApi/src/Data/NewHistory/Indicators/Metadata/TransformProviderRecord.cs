/*
 * Immutable pair of a provider Type and the DestinationPanelType it is drawn in; neither value is
 * checked, so a null type or an Undefined panel is stored as given.
 */
using System;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata
{
    public class TransformProviderRecord
    {
        private readonly Type providerType;
        private readonly DestinationPanelType destinationPanel;

        public TransformProviderRecord(Type providerType, DestinationPanelType destinationPanel)
        {
            this.providerType = providerType;
            this.destinationPanel = destinationPanel;
        }

        public DestinationPanelType DestinationPanel { get { return destinationPanel; } }
        public Type ProviderType { get { return providerType; } }
    }
}
