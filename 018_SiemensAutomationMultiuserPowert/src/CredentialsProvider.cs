/*
 * Asks on the console whether to enter other credentials and, on Y, reads a visible user name and
 * a masked password into a NetworkCredential; any other key returns null.
 */
using System;
using System.Net;
using System.Security;

namespace Siemens.Automation.Multiuser.Powertools
{
	sealed partial class CredentialsProvider
	{
		public NetworkCredential AskUserForAlternateCredentials(Uri uri)
		{
			Console.WriteLine(AlternateCredentialsPrompt);
			if (Console.ReadKey(true).Key != ConsoleKey.Y)
				return null;

			Console.Write(UserName + ": ");
			var userName = Console.ReadLine();

			Console.Write(Password + ": ");
			using (var securedPassword = new SecureString())
			{
				while (true)
				{
					// Enter ends input; Backspace drops the last character and writes backspace,
					// space, backspace to erase its asterisk; every other key is appended and
					// echoed as an asterisk.
					ConsoleKeyInfo passwordKeyInfo = Console.ReadKey(intercept: true);
					if (passwordKeyInfo.Key == ConsoleKey.Enter)
						break;
					if (passwordKeyInfo.Key == ConsoleKey.Backspace)
					{
						if (securedPassword.Length > 0)
						{
							securedPassword.RemoveAt(securedPassword.Length - 1);
							Console.Write("{0} {0}", '\b');
						}
						continue;
					}
					securedPassword.AppendChar(passwordKeyInfo.KeyChar);
					Console.Write("*");
				}
				Console.WriteLine();

				return new NetworkCredential(userName, securedPassword);
			}
		}
	}
}
