/*
 * Delegate that takes an input image and returns an integer counter value.
 */
namespace Bytescout.Watermarking
{
	public delegate int AutoCounterCallbackEventHandler(InputImageFile sender);
}
