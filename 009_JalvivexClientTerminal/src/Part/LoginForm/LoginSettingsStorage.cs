namespace Jalvivex.ClientTerminal.Part.LoginForm
{
	/// <summary>
	/// Where the login window's settings are kept: one item of its own, in no category.
	/// </summary>
	public static class LoginSettingsStorage
	{
		public const string PersistId = "Login";

		public const string CategoryId = null;
	}
}
