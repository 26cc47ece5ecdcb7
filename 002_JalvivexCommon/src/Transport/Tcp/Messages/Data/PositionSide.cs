namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	/// <summary>
	/// TempFlat: zero net quantity over a trader's positions while some of them are not flat.
	/// </summary>
	public enum PositionSide
	{
		Flat,
		Long,
		Short,
		TempFlat
	}
}
