/*
 * Each effect is its own bit, so effects combine with bitwise OR; for example, Grayscale |
 * BlurLight is 0x5.
 */
using System;

namespace Bytescout.Watermarking
{
	[Flags]
	public enum Effects
	{
		None = 0x0,
		Grayscale = 0x1,
		Sepia = 0x2,
		BlurLight = 0x4,
		BlurHard = 0x8,
		TextureWeaveLight = 0x10,
		TextureWeaveHard = 0x20,
		TextureFiberLight = 0x40,
		TextureFiberHard = 0x80,
		TextureOilLight = 0x100,
		TextureOilHard = 0x200
	}
}
