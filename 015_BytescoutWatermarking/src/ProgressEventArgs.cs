/*
 * Progress callback; abort is passed by reference, so the handler can change it.
 */
namespace Bytescout.Watermarking
{
	public delegate void ProgressEventHandler(double percent, string status, string processedFile, ref bool abort);
}
