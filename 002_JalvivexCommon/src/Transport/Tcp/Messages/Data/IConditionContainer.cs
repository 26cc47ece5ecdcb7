namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	/// <summary>
	/// A print that carries the exchange's sale condition codes.
	/// </summary>
	public interface IConditionContainer
	{
		string Condition { get; }
	}
}
