/*
 * Names the four Aztec symbol kinds, with Undef for a kind not yet determined.
 */
using System.Text;

namespace Bytescout.BarCodeReader.Internal.Almerix.Aztec
{
	internal enum AztecType
	{
		FullRange,
		Compact,
		Rune,
		Undef
	}
}
