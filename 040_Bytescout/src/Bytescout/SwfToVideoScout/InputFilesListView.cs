using System.Windows.Forms;

namespace Bytescout.SwfToVideoScout
{
	/// <summary>
	/// The list of input files on the first page.
	/// </summary>
	public class InputFilesListView : ListView
	{
	}
}
