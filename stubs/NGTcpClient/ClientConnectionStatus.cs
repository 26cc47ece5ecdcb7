// Stand-in for the NGTcpClient library, which no registry serves, written from the calls in this
// repository: its connection status, which the client library casts to
// Jalvivex.Common.Auth.ServerConnectionStatus (ExecutionWarmUpService: "logged in" status).
namespace NGTcpClient
{
	public enum ClientConnectionStatus
	{
		/// <summary>Same number as ServerConnectionStatus.LoggedIn (its 11th member), which the cast relies on.</summary>
		Log_In = 10
	}
}
