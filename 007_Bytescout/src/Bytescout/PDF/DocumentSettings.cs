using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// Settings of a document's processing: StripAllInfo leaves page links out of the document
	/// summary.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class DocumentSettings
	{
		public bool StripAllInfo { get; set; }
	}
}
