/*
 * Picks one of two switch styles, OnOff or YesNo, valued 0 and 1.
 */
namespace Jalvivex.ClientTerminal.CustomControl.OnOffSwitch
{
    public enum OnOffSwitchStyle
    {
        OnOff,
        YesNo
    }
}
