/*
 * Physical size units; every capitalized name is an alias of inches, cm or mm.
 */
namespace Bytescout.Watermarking
{
	public enum ActualSizeUnits
	{
		inches,
		cm,
		mm,
		Inch = inches,
		Inches = inches,
		Centimeter = cm,
		Centimeters = cm,
		Millimeters = mm
	}
}
