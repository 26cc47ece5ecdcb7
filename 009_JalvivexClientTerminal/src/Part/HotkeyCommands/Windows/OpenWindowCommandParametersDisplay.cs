/*
 * Shows the Ticker of an open-window command's parameters as a single column.
 * SetUpPropertyCollection registers the column, GetPropertyDisplay returns the ticker for it, and
 * sorting uses the same text.
 */
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Windows
{
    public class OpenWindowCommandParametersDisplay
        : AbstractCommandParametersDisplay<OpenWindowWithSpecifiedTickerCommandParameters>
    {
        private const string TickerParameterName = "Ticker";

        public override void SetUpPropertyCollection(IParametersPropertyCollection collection)
        {
            collection.AddProperty(TickerParameterName, Strings.T(TickerParameterName), false);
        }

        protected override string GetPropertyDisplay(
            OpenWindowWithSpecifiedTickerCommandParameters parameters,
            string propertyName)
        {
            // Any other column name yields null, because Ticker is the only property registered
            // above.
            if (propertyName != TickerParameterName)
            {
                return null;
            }

            return parameters.Ticker;
        }

        protected override object GetPropertySortValue(
            OpenWindowWithSpecifiedTickerCommandParameters parameters,
            string propertyName)
        {
            // The sort key is the displayed ticker string, which is null for unknown columns.
            return GetPropertyDisplay(parameters, propertyName);
        }
    }
}
