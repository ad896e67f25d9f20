/*
 * Exception that carries a PasswordManager, so code that catches it can test more passwords
 * through CheckPassword. Only this assembly can create it.
 */
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class InvalidPasswordException : PDFException
	{
		private readonly PasswordManager passwordManager;

		public PasswordManager PasswordManager => passwordManager;

		internal InvalidPasswordException(PasswordManager passwordManager)
			: base(StringLookup.agku("", 61753))
		{
			this.passwordManager = passwordManager;
		}
	}
}
