namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
    /// <summary>
    /// The ladder's presenter as its owner drives it.
    /// </summary>
    public interface IDynamicLevel2ControlObserver
    {
        void ApplySettings(IDynamicLevel2ControlSettingsFrontend settings);
        void CenterDynamicView();
    }
}
