/*
 * Static holder for an encrypted password and the command-line prefix that names it.
 */
namespace Jalvivex.ClientTerminal.Framework.Program.Restart
{
	public static class PasswordCommandLineParameter
	{
		public static string EncryptedPassword
		{
			get;
			set;
		}

		public static string Name = "key=";
	}
}
