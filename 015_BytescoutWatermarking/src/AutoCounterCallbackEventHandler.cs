/*
 * A callback that returns an integer worked out for one input image file.
 */
namespace Bytescout.Watermarking
{
	public delegate int AutoCounterCallbackEventHandler(InputImageFile inputImageFile);
}
