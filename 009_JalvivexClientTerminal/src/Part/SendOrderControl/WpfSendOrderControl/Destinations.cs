/*
 * Holds a server destination list and a terminal destination list, keeping the exact arrays passed
 * to the constructor.
 */
namespace Jalvivex.ClientTerminal.Part.SendOrderControl.WpfSendOrderControl
{
    public class Destinations
    {
        public Destinations(string[] serverDestinations, string[] terminalDestinations)
        {
            ServerDestinations = serverDestinations;
            TerminalDestinations = terminalDestinations;
        }

        public string[] ServerDestinations { get; }

        public string[] TerminalDestinations { get; }
    }
}
