/*
 * Exposes a single password check: each candidate string goes to the SecurityHandler given at
 * construction, and its TryAuthenticate result is returned.
 */
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class PasswordManager
	{
		private readonly SecurityHandler securityHandler;

		internal PasswordManager(SecurityHandler securityHandler)
		{
			this.securityHandler = securityHandler;
		}

		public bool CheckPassword(string password)
		{
			return securityHandler.TryAuthenticate(password);
		}
	}
}
