/*
 * Load parses a table at an offset; Serialize returns its bytes.
 */
namespace Bytescout.PDF
{
	internal abstract class FontTable
	{
		public abstract void Load(ByteTextReader reader, int offset, int length);

		public abstract byte[] Serialize(ushort[] glyphs);
	}
}
