/*
 * Reports progress; the handler can write abort back through the ref parameter.
 */
namespace Bytescout.Watermarking
{
	public delegate void ProgressEventHandler(double progressPercentage, string action, string fileName, ref bool abort);
}
