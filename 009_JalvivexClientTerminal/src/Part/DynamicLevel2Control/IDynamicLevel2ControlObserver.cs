namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
    /// <summary>
    /// The ladder's presenter, as its view sees it; the view calls nothing back yet.
    /// </summary>
    public interface IDynamicLevel2ControlObserver
    {
    }
}
