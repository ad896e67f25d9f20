/*
 * Physical size units: inches, centimetres or millimetres.
 */
namespace Bytescout.Watermarking
{
	public enum ActualSizeUnits
	{
		inches,
		cm,
		mm,
	}
}
