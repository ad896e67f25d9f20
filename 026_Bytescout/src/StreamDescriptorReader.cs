/*
 * Builds a reader from a source descriptor, filling a new page record from the descriptor's source
 * by one of two parsing paths.
 */
using System;
using System.IO;

internal class StreamDescriptorReader : StreamReaderBase
{
	public StreamDescriptorReader(SourceDescriptor writer, OptionSet size, Stream logoStream)
		: base(size, OptionSet.mtw(writer.xue), logoStream)
	{
		this.pet = writer;

		this.pek = new PageRecord();

		SourceInfo source = writer.xud;

		try
		{
			EntryDecoder logoInfo;
			Operand layout;

			// Only the fields for the chosen path are set here.
			if (source.xuw)
			{
				layout = Operand.lhx(source.xux);

				this.pek.yqa = layout.lhx();
			}
			else
			{
				logoInfo = EntryDecoder.lqd(source.xux);

				this.pek.yps = logoInfo.xtm;
				this.pek.ypx = logoInfo.xtn.xwm;
			}
		}
		catch (IOException)
		{
			// Parse I/O failures reach callers as ArgumentException.
			throw new ArgumentException(StringTable.vtj(135622));
		}
	}

	private string GetLiteralName(Literal literal)
	{
		return ItemKinds.mvu.Equals(literal) ? StringTable.vtj(135666)
				: literal.xwo;
	}
}
