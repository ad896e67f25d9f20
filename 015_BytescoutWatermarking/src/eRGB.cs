/*
 * Colour channel names b, g, r, a, which take the values 0 to 3 in that order.
 */
namespace Bytescout.Watermarking
{
	enum eRGB
	{
		b, g, r, a
	}
}
