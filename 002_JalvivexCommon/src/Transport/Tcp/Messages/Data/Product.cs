namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	/// <summary>
	/// The software a login opens; see ImmutableUserInfo.GetProductByRole.
	/// </summary>
	public enum Product
	{
		AnyType,
		Terminal,
		TerminalDerby,
		ArcheManager,
		SystemAdministrator
	}
}
