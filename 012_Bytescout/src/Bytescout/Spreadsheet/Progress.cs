/*
 * Callback signature that receives a single double progress value.
 */
namespace Bytescout.Spreadsheet
{
	public delegate void Progress(double val);
}
