/*
 * Effects are bit flags that can be combined with bitwise OR; for example, Grayscale | BlurLight
 * gives 1 + 4 = 5.
 */
using System;

namespace Bytescout.Watermarking
{
	[Flags]
	public enum Effects
	{
		None = 0,
		Grayscale = 1,
		Sepia = 2,
		BlurLight = 4,
		BlurHard = 8,

		TextureWeaveLight = 16,
		TextureWeaveHard = 32,
		TextureFiberLight = 64,
		TextureFiberHard = 128,
		TextureOilLight = 256,
		TextureOilHard = 512,
	}
}
