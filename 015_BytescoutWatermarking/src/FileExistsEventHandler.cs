/*
 * The handler picks how to treat an existing file by writing the ref action.
 */
namespace Bytescout.Watermarking
{
	public delegate void FileExistsEventHandler(string fileName, ref FileExistsAction action);
}
