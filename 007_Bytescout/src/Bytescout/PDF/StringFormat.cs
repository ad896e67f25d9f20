using System;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// Text layout settings: alignment, character and word spacing, horizontal scaling (percent),
	/// leading (line height as a multiple of the font height), writing direction and ligatures.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class StringFormat : ICloneable
	{
		public float CharacterSpacing { get; set; }

		public float WordSpacing { get; set; }

		public float Scaling { get; set; } = 100f;

		public float Leading { get; set; } = 1.2f;

		public HorizontalAlign HorizontalAlign { get; set; }

		public VerticalAlign VerticalAlign { get; set; }

		public bool DirectionRightToLeft { get; set; }

		public bool DisableLigatures { get; set; }

		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
