/*
 * Internal delegate that takes no parameters and returns a string.
 */
namespace Bytescout.Watermarking
{
	internal delegate string MacroProc();
}
