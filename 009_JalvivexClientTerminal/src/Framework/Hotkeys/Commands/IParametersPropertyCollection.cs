/*
 * Builder-style collection: AddProperty returns the collection, so calls can chain. The editable
 * argument defaults to false.
 */
namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands
{
    public interface IParametersPropertyCollection
    {
        IParametersPropertyCollection AddProperty(string propertyName,
            string displayName, bool editable = false);
    }
}
