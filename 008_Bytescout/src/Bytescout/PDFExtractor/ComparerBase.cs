using System;

namespace Bytescout.PDFExtractor
{
	/// <summary>
	/// Base of the document comparers (TextComparer).
	/// </summary>
	public abstract class ComparerBase
	{
		public event EventHandler PasswordRequired;
	}
}
