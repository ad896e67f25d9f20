/*
 * Decodes a JPEG 2000 image from a JP2 box stream into a flat byte buffer of interleaved component
 * samples. The constructor runs four stages in order. It checks the signature and file-type boxes,
 * then reads boxes until the contiguous code stream is parsed, including markers, tile parts,
 * packet headers and arithmetic-coded code blocks. It then rebuilds every tile's samples through
 * dequantization, the inverse wavelet, the inverse component transform and a level shift, and
 * finally copies them into a MemoryStream. All stages share the one header object, whose tiles,
 * components, resolutions, bands and code blocks are built while parsing and changed in place
 * later.
 */
using System.IO;
using System;

/// <summary>
/// JP2K
/// </summary>
internal class Jpeg2000Decoder
{
	/// <summary>
	/// JPEG 2000 marker codes compared against each 16-bit value readMarker returns; SOC, EPH, SOD
	/// and EOC carry no length field there, the others are followed by a segment length.
	/// </summary>
	private const int SOC=0xFF4F;
	private const int SIZ=0xFF51;
	private const int COD=0xFF52;
	private const int COC=0xFF53;
	private const int TLM=0xFF55;
	private const int PLM=0xFF57;
	private const int PLT=0xFF58;
	private const int QCD=0xFF5C;
	private const int QCC=0xFF5D;
	private const int RGN=0xFF5E;
	private const int POC=0xFF5F;
	private const int PPM=0xFF60;
	private const int PPT=0xFF61;
	private const int COM=0xFF64;
	private const int SOT=0xFF90;
	private const int SOP=0xFF91;
	private const int EPH=0xFF92;
	private const int SOD=0xFF93;
	private const int EOC=0xFFD9;

	/// <summary>
	/// Store the code stream header
	/// </summary>
	private CodestreamHeader header;

	/// <summary>
	/// Store the image data
	/// </summary>
	private MemoryStream imageStream;

	/// <summary>
	/// Construct method
	/// </summary>
	/// <param name="stream">JPX data stream</param>
	public Jpeg2000Decoder(Stream stream)
	{
		//check the file type(is JP2 or not)
		if (!readFileType(stream))
			throw new NotSupportedException();
		// The header must exist before readJP2File, because readColourSpecification and every code
		// stream segment reader write into it.
		header=new CodestreamHeader();
		// Stops after the first contiguous code stream box; a false return from any box reader
		// aborts construction.
		if (!readJP2File(stream))
			throw new NotSupportedException();
		// Reconstruction waits until every tile part has been read, because a block's decoder is
		// fed by several packets and later tile parts append to the state the first one created.
		if (!decodeTiles())
			throw new NotSupportedException();
		// Must follow decodeTiles, since it copies the level-shifted samples.
		imageStream=decodeJP2FromStream();//decode the image part into an MemoryStream
	}

	/// <summary>
	/// Get the image data stream
	/// </summary>
	internal MemoryStream Image
	{
		get
		{
			// The Write in decodeJP2FromStream leaves the stream's Position at its end, so a
			// reader has to seek back to zero first.
			return imageStream;
		}
	}

	/// <summary>
	/// Write the decoded samples of all tiles, components interleaved
	/// </summary>
	/// <returns>
	/// A bitmap data stream
	/// </returns>
	private MemoryStream decodeJP2FromStream()
	{
		MemoryStream outputStream=new MemoryStream();
		// One byte per component per pixel over the full image width and height; the (byte) cast
		// below keeps the low eight bits of each level-shifted sample.
		byte[] pixels=new byte[header.Width*header.Height*header.ComponentCount];
		foreach (Pool tile in header.Tiles)
		{
			// Used..Free and Tail..Capacity are the tile's row and column ranges in image
			// coordinates, as set by initTile.
			for (int y=tile.Used;y<tile.Free;y++)
			{
				for (int x=tile.Tail;x<tile.Capacity;x++)
				{
					for (int component=0;component<header.ComponentCount;component++)
					{
						Node2 node=tile.Nodes[component];
						// Maps the image column onto the component's subsampled grid by dividing
						// by Kind, clamps it into Start..End-1 and makes it relative to Start.
						// Example: Kind 2, Start 5, End 9 and x 20 give 20/2=10, clamped to 8,
						// index 3.
						int sampleX=Math.Min(Math.Max(x/node.Kind,node.Start),node.End-1)-node.Start;
						// Same mapping for rows, using Flags and the Lap..Phase range.
						int sampleY=Math.Min(Math.Max(y/node.Flags,node.Lap),node.Phase-1)-node.Lap;
						// Samples is row-major with a row length of End-Start; the output is
						// pixel-interleaved, so component c of pixel (x,y) lands at
						// (y*Width+x)*ComponentCount+c.
						pixels[(y*header.Width+x)*header.ComponentCount+component]=(byte)node.Samples[sampleY*(node.End-node.Start)+sampleX];
					}
				}
			}
		}
		outputStream.Write(pixels,0,pixels.Length);
		return outputStream;
	}

	/// <summary>
	/// Read the JP2 file type
	/// </summary>
	/// <param name="stream">jp2 data stream</param>
	/// <returns>
	/// <b>YES</b> if jp2 file type is present,
	/// <b>NO</b> if jp2 file type is absent
	/// </returns>
	private bool readFileType(Stream stream)
	{
		MarkerReader reader=new MarkerReader();
		// The first two boxes must be the signature box and then the file type box, in that order;
		// anything else rejects the stream.
		reader.ReadBox(stream);
		if (reader.Type!=TagKind.Signature)
			return false;
		reader.ReadBox(stream);
		if (reader.Type!=TagKind.FileType)
			return false;
		return true;
	}

	/// <summary>
	/// Read the boxes of the file until the code stream has been read
	/// </summary>
	/// <param name="stream">jp2 data stream</param>
	/// <returns>
	/// <b>YES</b> read well,
	/// <b>NO</b> read failure
	/// </returns>
	private bool readJP2File(Stream stream)
	{
		MarkerReader reader=new MarkerReader();
		bool codestreamRead=false;
		// Box types outside the switch get no handling here; the loop ends when ReadBox returns
		// false or right after the code stream box.
		while (reader.ReadBox(stream))
		{
			switch (reader.Type)
			{
				case TagKind.ColourSpecification:
					if (!readColourSpecification(reader))
						return false;
					break;
				case TagKind.ContiguousCodestream:
					// Unlike the other box readers, readCodestream reads from the outer stream
					// rather than from the box's Content.
					if (!readCodestream(stream))
						return false;
					codestreamRead=true;
					break;
				case TagKind.ImageHeader:
					if (!readImageHeader(reader))
						return false;
					break;
				case TagKind.DisplayResolution:
					readResolution(reader);
					break;
			}
			if (codestreamRead)
				break;
		}
		// Running out of boxes without meeting a code stream also returns true here.
		return true;
	}

	/// <summary>
	/// Read the display resolution box
	/// </summary>
	private void readResolution(MarkerReader box)
	{
		int verticalNumerator=0,verticalDenominator=0,horizontalNumerator=0,horizontalDenominator=0;
		int verticalExponent=0,horizontalExponent=0;
		// Field order: vertical numerator and denominator, horizontal numerator and denominator,
		// then the two one-byte exponents.
		StreamHelpers.TryReadUInt16(box.Content,ref verticalNumerator);
		StreamHelpers.TryReadUInt16(box.Content,ref verticalDenominator);
		StreamHelpers.TryReadUInt16(box.Content,ref horizontalNumerator);
		StreamHelpers.TryReadUInt16(box.Content,ref horizontalDenominator);
		StreamHelpers.TryReadByte(box.Content,ref verticalExponent);
		StreamHelpers.TryReadByte(box.Content,ref horizontalExponent);
	}

	/// <summary>
	/// Reconstruct the samples of every tile
	/// </summary>
	private bool decodeTiles()
	{
		// Per tile, all components are decoded first, then the component transform is undone
		// across them, then each is level shifted; the transform works on the unshifted values of
		// all three components, so this order matters.
		foreach (Pool tile in header.Tiles)
		{
			foreach (Node2 component in tile.Nodes)
				decodeComponent(component);
			// A tile that uses the component transform with fewer than three components, or with
			// mismatched subsampling, aborts decoding.
			if (!inverseComponentTransform(tile))
				return false;
			foreach (Node2 component in tile.Nodes)
				levelShift(component);
		}
		return true;
	}

	/// <summary>
	/// Undo the multiple component transform of a tile
	/// </summary>
	private bool inverseComponentTransform(Pool tile)
	{
		// Head holds the multiple component transform byte from COD; only the value 1 runs a
		// transform, any other value leaves the samples as they are.
		if (tile.Head==1)
		{
			if (header.ComponentCount<3)
				return false;
			// The first three components must share Kind and Flags, so that their Samples arrays
			// have the same layout and one index walks all three in step.
			if (!(tile.Nodes[0].Kind==tile.Nodes[1].Kind&&tile.Nodes[0].Flags==tile.Nodes[1].Flags
				&&tile.Nodes[2].Kind==tile.Nodes[1].Kind&&tile.Nodes[2].Flags==tile.Nodes[1].Flags))
				return false;
			// Generation holds the filter byte from COD or COC; 0 selects the irreversible path,
			// any other value the reversible one.
			if (tile.Nodes[0].Generation==0)
			{
				//irreversible transform
				int index=0;
				for (int row=0;row<tile.Nodes[0].Phase-tile.Nodes[0].Lap;row++)
				{
					for (int column=0;column<tile.Nodes[0].End-tile.Nodes[0].Start;column++)
					{
						// Component 0 holds luma and components 1 and 2 the two chroma
						// differences. The results are computed from these saved locals, so
						// overwriting the arrays in place does not disturb the later formulas.
						// Example: luma 100, blue 0 and red 10 give 100+14.02+0.5, truncated to
						// 114.
						int luma=tile.Nodes[0].Samples[index];
						int blue=tile.Nodes[1].Samples[index];
						int red=tile.Nodes[2].Samples[index];
						// Samples are still in the 16-bit fixed-point scale of the irreversible
						// path here; levelShift removes that scale afterwards.
						tile.Nodes[0].Samples[index]=(int)(luma+1.402*red+0.5);
						tile.Nodes[1].Samples[index]=(int)(luma-0.34413*blue-0.71414*red+0.5);
						tile.Nodes[2].Samples[index]=(int)(luma+1.772*blue+0.5);
						index++;
					}
				}
			}
			else
			{
				//reversible transform
				int index=0;
				int green=0;
				for (int row=0;row<tile.Nodes[0].Phase-tile.Nodes[0].Lap;row++)
				{
					for (int column=0;column<tile.Nodes[0].End-tile.Nodes[0].Start;column++)
					{
						int luma=tile.Nodes[0].Samples[index];
						int blue=tile.Nodes[1].Samples[index];
						int red=tile.Nodes[2].Samples[index];
						// Green is luma minus the floor of a quarter of the two differences, taken
						// with an arithmetic shift. Example: luma 100, blue 8 and red -4 give
						// green 100-1=99, component 2 becomes 107 and component 0 becomes 95.
						green=luma-((red+blue)>>2);
						tile.Nodes[1].Samples[index]=green;
						tile.Nodes[2].Samples[index]=blue+green;
						tile.Nodes[0].Samples[index]=red+green;
						index++;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Shift the samples of a component into their output range
	/// </summary>
	private void levelShift(Node2 component)
	{
		int index=0;
		// IsActive comes from bit 7 of the precision byte. When it is set, samples are clamped to
		// the signed range; otherwise they are shifted up by half the range and clamped to the
		// unsigned range.
		if (component.IsActive)
		{
			// With Id 8 this gives a minimum of -128 and a maximum of 127.
			int minimum=-(1<<(component.Id-1));
			int maximum=-minimum-1;
			for (int row=0;row<component.Phase-component.Lap;row++)
			{
				for (int column=0;column<component.End-component.Start;column++)
				{
					int value=component.Samples[index];
					// The irreversible path carries 16 fractional bits from dequantization, and
					// the arithmetic shift drops them.
					if (component.Generation==0)
						value>>=16;
					value=Math.Max(value,minimum);
					value=Math.Min(value,maximum);
					component.Samples[index++]=value;
				}
			}
		}
		else
		{
			// With Id 8: maximum 255 and shift 128, so a reconstructed -5 becomes 123 and 200 is
			// clamped to 255.
			int maximum=(1<<component.Id)-1;
			int shift=1<<(component.Id-1);
			for (int row=0;row<component.Phase-component.Lap;row++)
			{
				for (int column=0;column<component.End-component.Start;column++)
				{
					int value=component.Samples[index];
					if (component.Generation==0)
						value>>=16;
					value+=shift;
					value=Math.Max(value,0);
					value=Math.Min(value,maximum);
					component.Samples[index++]=value;
				}
			}
		}
	}

	/// <summary>
	/// Dequantize the lowest band and rebuild all resolutions of a component
	/// </summary>
	private void decodeComponent(Node2 component)
	{
		// Only resolution 0, with its single lowest band, is dequantized here. The high bands of
		// each level are written later inside reconstructLevel, after the lower level has been
		// spread out, so the in-place interleave cannot overwrite them.
		Link2 resolution=component.Links[0];
		SubbandSet bands=resolution.Bands;
		Subband band=bands.Subbands[0];
		// Size is the style byte from QCD or QCC: its low five bits are the style (the readers
		// accept 0, 1 or 2) and bits 5 to 7 are the guard bit count.
		int style=component.Size&31;
		int guardBits=component.Size>>5&7;
		int magnitudeBits;
		double stepSize=0d;
		// Style 0 stores one byte per band with the exponent in bits 3 to 7; the other styles
		// store 16-bit values whose low 11 bits give a step of 1+mantissa/2048.
		if (style==0)
		{
			int exponent=component.Masks[0]>>3&31;
			magnitudeBits=guardBits+exponent-1;
		}
		else
		{
			// Example: 2 guard bits and Id 8 give 9 magnitude bits for the lowest band.
			magnitudeBits=guardBits-1+component.Id;
			stepSize=(2048+(component.Masks[0]&2047))/2048d;
		}
		// The irreversible filter works in 16.16 fixed point, so 16 more bits are reserved.
		if (component.Generation==0)
			magnitudeBits+=16;
		dequantizeLowBand(component,band,band.Tiles,magnitudeBits,style,stepSize);
		reconstructResolutions(component);
	}

	/// <summary>
	/// Write the dequantized coefficients of the lowest band into the samples
	/// </summary>
	private void dequantizeLowBand(Node2 component,Subband band,CodeBlock[] blocks,int magnitudeBits,int style,double stepSize)
	{
		int blockIndex=0;
		// Coefficient arrays use a row stride of 2^Priority, the nominal code-block width, even
		// when a block is clipped narrower.
		int blockWidth=(int)Math.Pow(2d,component.Priority);
		for (int blockRow=0;blockRow<band.Rank;blockRow++)
		{
			for (int blockColumn=0;blockColumn<band.Stride;blockColumn++)
			{
				CodeBlock block=blocks[blockIndex];
				int offset=0;
				for (int y=block.Y0;y<block.Y1;y++,offset+=blockWidth)
				{
					// band.Width and band.Depth hold the band's first column and row (set in
					// initSubbands), so target is the block's first sample relative to the band
					// origin, in rows of End-Start samples.
					int target=(y-band.Depth)*(component.End-component.Start)+(block.X0-band.Width);
					int source=offset;
					for (int x=block.X0;x<block.X1;x++,source++)
					{
						int value=block.Coefficients[source].Size;
						if (value!=0)
						{
							// Size holds the decoded magnitude bits and Planes the count of planes
							// coded. The shift aligns them to magnitudeBits, and a positive shift
							// also adds half of the next lower step as the midpoint. Example:
							// magnitudeBits 9, ZeroBitPlanes 2, Planes 4 and value 5 give shift 3
							// and 40+4=44.
							int shift=magnitudeBits-(block.ZeroBitPlanes+block.Coefficients[source].Planes);
							if (shift>0)
								value=(value<<shift)+(1<<(shift-1));
							else
								value>>=-shift;
							if (style==0)
							{
								// Clearing the low 16 bits drops the midpoint and any fraction in
								// the fixed-point scale.
								if (component.Generation==0)
									value&=-65536;
							}
							else
								value=(int)(value*stepSize);
							// Bit 7 of a coefficient's Width flags holds the sign decoded in the
							// coding passes.
							if ((block.Coefficients[source].Width&128)!=0)
								value=-value;
						}
						// Zero coefficients are written as well, so each position of the band gets
						// a value.
						component.Samples[target++]=value;
					}
				}
				blockIndex++;
			}
		}
	}

	/// <summary>
	/// Rebuild each resolution level from the one below it
	/// </summary>
	private void reconstructResolutions(Node2 component)
	{
		// Score is the level count from COD or COC. Links[level], for level 1 and up, has the
		// bounds of the lower image that this level's bands are merged with; the target bounds
		// come from Links[level+1], or from the component itself at the top level.
		for (int level=1;level<=component.Score;level++)
		{
			Link2 resolution=component.Links[level];
			int x0,x1,y0,y1;
			if (level==component.Score)
			{
				x0=component.Start;
				x1=component.End;
				y0=component.Lap;
				y1=component.Phase;
			}
			else
			{
				x0=component.Links[level+1].X0;
				x1=component.Links[level+1].X1;
				y0=component.Links[level+1].Y0;
				y1=component.Links[level+1].Y1;
			}
			reconstructLevel(component,level,resolution,x0,y0,x1,y1);
		}
	}

	/// <summary>
	/// Interleave the bands of a level and run the inverse wavelet transform
	/// </summary>
	private void reconstructLevel(Node2 component,int level,Link2 resolution,int x0,int y0,int x1,int y1)
	{
		// Moves the low-pass samples to positions 2x and 2y of the target grid. Since the target
		// start is at most twice the source start, every destination index is at or past its
		// source, and walking backwards moves each sample before it can be overwritten.
		for (int y=resolution.Y1-1;y>=resolution.Y0;y--)
		{
			for (int x=resolution.X1-1;x>=resolution.X0;x--)
				component.Samples[(2*y-y0)*(component.End-component.Start)+(2*x-x0)]=
					component.Samples[(y-resolution.Y0)*(component.End-component.Start)+(x-resolution.X0)];
		}
		dequantizeHighBands(component,resolution,level,x0,y0,x1,y1);
		int offset=0;
		// Rows are filtered horizontally first, then columns vertically; the row length in memory
		// stays End-Start even when only x1-x0 columns are in use.
		for (int row=0;row<y1-y0;row++)
		{
			inverseTransform1D(component,offset,1,x0,x1);
			offset+=component.End-component.Start;
		}
		offset=0;
		for (int column=0;column<x1-x0;column++)
		{
			// A step of one row length makes inverseTransform1D walk down a column.
			inverseTransform1D(component,offset,component.End-component.Start,y0,y1);
			offset++;
		}
	}

	/// <summary>
	/// One dimensional inverse wavelet transform of a row or column
	/// </summary>
	private void inverseTransform1D(Node2 component,int offset,int step,int start,int end)
	{
		// A single-sample line needs no filtering; an odd start means that sample is high-pass,
		// and it is halved with an arithmetic shift.
		if (end-start==1)
		{
			if ((start&1)!=0)
				component.Samples[offset]>>=1;
			return;
		}
		// The line is copied in at slot 3 or 4, so buffer slot and absolute position have opposite
		// parity: odd slots hold low-pass samples and even slots high-pass ones. Example: start 5
		// and end 9 give first 4 and last 8.
		int first=3+(start&1);
		int last=first+end-start;
		for (int i=0;i<end-start;i++)
			component.Extras[first+i]=component.Samples[offset+i*step];
		// Slot last is one past the final sample and gets its mirror, the sample two before it.
		// The +8 in the size of Extras covers a first of up to 4 plus the three slots beyond last.
		component.Extras[last]=component.Extras[last-2];
		extendRight(component,start,end,first,last);
		// Runs after extendRight because, for lines of two or three samples, first+2 to first+4
		// lie past the line and are only defined once the right extension is filled.
		extendLeft(component,first);
		// The irreversible path scales the low-pass and high-pass slots, then runs four lifting
		// steps with the table constants in the order Delta, Gamma, Beta, Alpha; each later step
		// covers a range one slot narrower at each end.
		if (component.Generation==0)
		{
			for (int i=1;i<=last+2;i+=2)
				component.Extras[i]=(int)(CodingTables.LowPassScale*component.Extras[i]);
			for (int i=0;i<=last+3;i+=2)
				component.Extras[i]=(int)(CodingTables.HighPassScale*component.Extras[i]);
			for (int i=1;i<=last+2;i+=2)
				component.Extras[i]=(int)(component.Extras[i]-CodingTables.Delta*(component.Extras[i-1]+component.Extras[i+1]));
			for (int i=2;i<=last+1;i+=2)
				component.Extras[i]=(int)(component.Extras[i]-CodingTables.Gamma*(component.Extras[i-1]+component.Extras[i+1]));
			for (int i=3;i<=last;i+=2)
				component.Extras[i]=(int)(component.Extras[i]-CodingTables.Beta*(component.Extras[i-1]+component.Extras[i+1]));
			for (int i=4;i<=last-1;i+=2)
				component.Extras[i]=(int)(component.Extras[i]-CodingTables.Alpha*(component.Extras[i-1]+component.Extras[i+1]));
		}
		else
		{
			// Reversible integer lifting: odd (low-pass) slots first subtract a rounded quarter of
			// their neighbours, then even (high-pass) slots add half of the updated neighbours.
			// Example: neighbours 6 and 10 around 20 give 20-((16+2)>>2)=16.
			for (int i=3;i<=last;i+=2)
				component.Extras[i]-=(component.Extras[i-1]+component.Extras[i+1]+2)>>2;
			for (int i=4;i<=last;i+=2)
				component.Extras[i]+=(component.Extras[i-1]+component.Extras[i+1])>>1;
		}
		// Copies the filtered line back with the same step it was read with.
		for (int i=0;i<end-start;i++)
			component.Samples[offset+i*step]=component.Extras[first+i];
	}

	/// <summary>
	/// Mirror the line buffer past its right end
	/// </summary>
	private void extendRight(Node2 component,int start,int end,int first,int last)
	{
		// Fills slots last+1 to last+3 with mirrored samples. Short lines reflect back and forth:
		// with two samples a and b, slot last holds a, and the three slots after it get b, a, b.
		if (end-start==2)
		{
			component.Extras[last+1]=component.Extras[first+1];
			component.Extras[last+2]=component.Extras[first];
			component.Extras[last+3]=component.Extras[first+1];
			return;
		}
		// For three or more samples, last+1 mirrors to the sample three before the end.
		component.Extras[last+1]=component.Extras[last-3];
		if (end-start==3)
		{
			component.Extras[last+2]=component.Extras[first+1];
			component.Extras[last+3]=component.Extras[first+2];
			return;
		}
		component.Extras[last+2]=component.Extras[last-4];
		if (end-start!=4)
			component.Extras[last+3]=component.Extras[last-5];
		else
			component.Extras[last+3]=component.Extras[first+1];
	}

	/// <summary>
	/// Mirror the line buffer past its left end
	/// </summary>
	private void extendLeft(Node2 component,int first)
	{
		// Mirrors the three samples after first into the three slots before it; when first is 4,
		// slot 0 is filled too, so every slot below first is defined in either case.
		component.Extras[first-1]=component.Extras[first+1];
		component.Extras[first-2]=component.Extras[first+2];
		component.Extras[first-3]=component.Extras[first+3];
		if (first==4)
			component.Extras[0]=component.Extras[first+4];
	}

	/// <summary>
	/// Dequantize the three high bands of a level
	/// </summary>
	private void dequantizeHighBands(Node2 component,Link2 resolution,int level,int x0,int y0,int x1,int y1)
	{
		// Bands 0 to 2 here are the three high bands of the level; in style 0 each has its own
		// exponent byte at index 3*level-2+band, so level 1 uses entries 1, 2 and 3 after the
		// lowest band's entry 0.
		int style=component.Size&31;
		int guardBits=component.Size>>5&7;
		SubbandSet bands=resolution.Bands;
		for (int band=0;band<3;band++)
		{
			int magnitudeBits;
			double stepSize;
			if (style==0)
			{
				int exponent=component.Masks[3*level-2+band]>>3&31;
				magnitudeBits=guardBits+exponent-1;
				stepSize=0d;
			}
			else
			{
				// In styles 1 and 2 the magnitude bits are the guard bits plus Id, with one more
				// for band 2, the band offset in both directions in dequantizeBand.
				magnitudeBits=guardBits+component.Id;
				if (band==2)
					magnitudeBits++;
				// Style 1 keeps a single value and reuses entry 0 for every band; style 2 reads
				// the entry of this band.
				int step=component.Masks[style==1 ? 0 : 3*level-2+band];
				stepSize=(2048+(step&2047))/2048d;
			}
			if (component.Generation==0)
				magnitudeBits+=16;
			dequantizeBand(component,bands,band,magnitudeBits,style,stepSize,x0,y0,x1,y1);
		}
	}

	/// <summary>
	/// Write the dequantized coefficients of a high band into the samples
	/// </summary>
	private void dequantizeBand(Node2 component,SubbandSet bands,int bandIndex,int magnitudeBits,int style,double stepSize,
		int x0,int y0,int x1,int y1)
	{
		// Band 0 lands on odd columns and even rows of the target grid, band 1 on even columns and
		// odd rows, and band 2 on odd columns and odd rows.
		int columnOffset=(bandIndex&1)!=0 ? 0 : 1;
		int rowOffset=bandIndex>0 ? 1 : 0;
		Subband band=bands.Subbands[bandIndex];
		CodeBlock[] blocks=band.Tiles;
		int blockIndex=0;
		int blockWidth=(int)Math.Pow(2d,component.Priority);
		for (int blockRow=0;blockRow<band.Rank;blockRow++)
		{
			for (int blockColumn=0;blockColumn<band.Stride;blockColumn++)
			{
				CodeBlock block=blocks[blockIndex];
				int offset=0;
				for (int y=block.Y0;y<block.Y1;y++,offset+=blockWidth)
				{
					// The band coordinates are doubled and offset into the interleaved grid, then
					// made relative to the target start x0,y0.
					int target=(2*y+rowOffset-y0)*(component.End-component.Start)+(2*block.X0+columnOffset-x0);
					int source=offset;
					for (int x=block.X0;x<block.X1;x++,source++)
					{
						int value=block.Coefficients[source].Size;
						if (value!=0)
						{
							int shift=magnitudeBits-(block.ZeroBitPlanes+block.Coefficients[source].Planes);
							if (shift>0)
								value=(value<<shift)+(1<<(shift-1));
							else
								value>>=-shift;
							if (style==0)
							{
								if (component.Generation==0)
									value&=-65536;
							}
							else
								value=(int)(value*stepSize);
							if ((block.Coefficients[source].Width&128)!=0)
								value=-value;
						}
						component.Samples[target]=value;
						// A step of two stays on this band's column parity.
						target+=2;
					}
				}
				blockIndex++;
			}
		}
	}

	/// <summary>
	/// Read the image header box
	/// </summary>
	private bool readImageHeader(MarkerReader box)
	{
		int height=0,width=0,components=0;
		int bitsPerComponent=0,compression=0,unknownColourSpace=0,intellectualProperty=0;
		// Fields in box order: height, width, component count, bit depth, compression type and two
		// flag bytes. The sizes used for decoding come from the SIZ segment, not from these.
		StreamHelpers.TryReadUInt32(box.Content,ref height);
		StreamHelpers.TryReadUInt32(box.Content,ref width);
		StreamHelpers.TryReadUInt16(box.Content,ref components);
		StreamHelpers.TryReadByte(box.Content,ref bitsPerComponent);
		StreamHelpers.TryReadByte(box.Content,ref compression);
		StreamHelpers.TryReadByte(box.Content,ref unknownColourSpace);
		StreamHelpers.TryReadByte(box.Content,ref intellectualProperty);
		return true;
	}

	/// <summary>
	/// Read the colour specification box
	/// </summary>
	private bool readColourSpecification(MarkerReader box)
	{
		int method=0,precedence=0,approximation=0;
		// The three leading bytes are method, precedence and approximation; reading stops with
		// false if any of them is missing.
		if (!(StreamHelpers.TryReadByte(box.Content,ref method)&&StreamHelpers.TryReadByte(box.Content,ref precedence))
			||!StreamHelpers.TryReadByte(box.Content,ref approximation))
			return false;
		header.ColourSpecification.Width=method;
		header.ColourSpecification.Height=precedence;
		// Only method 1 carries an enumerated colour space to read; other methods are accepted
		// with nothing more read.
		if (header.ColourSpecification.Width==1)
		{
			if (!readEnumeratedColourSpace(box))
				return false;
		}
		return true;
	}

	/// <summary>
	/// Read an enumerated colour space
	/// </summary>
	private bool readEnumeratedColourSpace(MarkerReader box)
	{
		int value=0;
		if (!StreamHelpers.TryReadUInt32(box.Content,ref value))
			return false;
		// The 32-bit value is cast directly to RecordTag; values not named in the switch reject
		// the box.
		header.ColourSpecification.Info.Type=(RecordTag)value;
		switch (header.ColourSpecification.Info.Type)
		{
			case RecordTag.Bilevel:
			case RecordTag.YCbCr1:
			case RecordTag.YCbCr2:
			case RecordTag.YCbCr3:
			case RecordTag.PhotoYcc:
			case RecordTag.Cmy:
			case RecordTag.Cmyk:
			case RecordTag.Ycck:
			case RecordTag.Srgb:
			case RecordTag.Greyscale:
			case RecordTag.Sycc:
			case RecordTag.ESrgb:
			case RecordTag.RommRgb:
			case RecordTag.YPbPr112560:
			case RecordTag.YPbPr125050:
			case RecordTag.ESycc:
				return true;
			case RecordTag.CieLab:
				// Length 35 is the 3 leading bytes, the 4-byte enumeration and seven 4-byte Lab
				// parameters; length 7 means no parameters, and any other length fails.
				if (box.Length==35)
				{
					if (!(StreamHelpers.TryReadUInt32(box.Content,ref header.ColourSpecification.Info.Geometry.RangeL)
						&&StreamHelpers.TryReadUInt32(box.Content,ref header.ColourSpecification.Info.Geometry.OffsetL)
						&&StreamHelpers.TryReadUInt32(box.Content,ref header.ColourSpecification.Info.Geometry.RangeA)
						&&StreamHelpers.TryReadUInt32(box.Content,ref header.ColourSpecification.Info.Geometry.OffsetA)
						&&StreamHelpers.TryReadUInt32(box.Content,ref header.ColourSpecification.Info.Geometry.RangeB)
						&&StreamHelpers.TryReadUInt32(box.Content,ref header.ColourSpecification.Info.Geometry.OffsetB))
						||!StreamHelpers.TryReadUInt32(box.Content,ref header.ColourSpecification.Info.Geometry.Illuminant))
						return false;
					return true;
				}
				if (box.Length!=7)
					return false;
				// Without parameters the fixed defaults below are stored.
				header.ColourSpecification.Info.Geometry.RangeL=100;
				header.ColourSpecification.Info.Geometry.OffsetL=0;
				header.ColourSpecification.Info.Geometry.RangeA=255;
				header.ColourSpecification.Info.Geometry.OffsetA=128;
				header.ColourSpecification.Info.Geometry.RangeB=255;
				header.ColourSpecification.Info.Geometry.OffsetB=96;
				header.ColourSpecification.Info.Geometry.Illuminant=4470064;
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Read the main header and all tile parts of the code stream
	/// </summary>
	private bool readCodestream(Stream stream)
	{
		int marker=0,length=0;
		bool hasSize=false,hasCoding=false,hasQuantization=false,hasTile=false;
		// Main header: markers are read up to the first SOT, and SIZ, COD and QCD must all have
		// appeared by then. SIZ has to come before COD, COC, QCD and QCC, because those readers
		// loop over the tiles and components that readSiz sets up.
		do
		{
			if (!readMarker(stream,ref marker,ref length))
				return false;
			switch (marker)
			{
				case SOT:
					hasTile=true;
					break;
				case SIZ:
					hasSize=true;
					break;
				case COD:
					hasCoding=true;
					break;
				case QCD:
					hasQuantization=true;
					break;
			}
			// For SOT only the marker and its length are consumed, since readMarkerSegment reads
			// no body for it, so readTilePart continues with the tile fields that follow.
			if (!readMarkerSegment(stream,marker,length))
				return false;
		} while (!hasTile);
		if (!(hasCoding&&hasQuantization&&hasSize))
			return false;
		// After each tile part the next marker decides: another SOT continues, EOC ends with
		// success, and anything else fails.
		do
		{
			if (!readTilePart(stream))
				return false;
			if (!readMarker(stream,ref marker,ref length))
				return false;
		} while (marker==SOT);
		return marker==EOC;
	}

	/// <summary>
	/// Read a tile part header and its packets
	/// </summary>
	private bool readTilePart(Stream stream)
	{
		int tileIndex=0,partIndex=0,partCount=0;
		bool dataStarted=false;
		int marker=0,length=0,remaining=0;
		// Reads the tile index, the tile-part length, the part index and the part count that
		// follow the SOT length field.
		if (!(StreamHelpers.TryReadUInt16(stream,ref tileIndex)&&StreamHelpers.TryReadUInt32(stream,ref remaining)
			&&StreamHelpers.TryReadByte(stream,ref partIndex))||!StreamHelpers.TryReadByte(stream,ref partCount))
			return false;
		if (tileIndex>=header.TilesAcross*header.TilesDown)
			return false;
		// The tile-part length counts from the SOT marker, so the 12 bytes already read are
		// subtracted. Example: a length of 1000 leaves 988 bytes for the remaining segments and
		// packet data.
		remaining-=12;
		do
		{
			if (!readMarker(stream,ref marker,ref length))
				return false;
			// Each marker costs its two marker bytes plus its segment length; SOD has length 0, so
			// it costs 2.
			remaining-=length+2;
			if (marker==SOD)
				dataStarted=true;
			if (!readMarkerSegment(stream,marker,length))
				return false;
		} while (!dataStarted);
		// Only a tile's first part sets up its bounds and code blocks; later parts add to the
		// state it created.
		if (partIndex==0)
			initTile(stream,tileIndex);
		return readPackets(stream,tileIndex,remaining);
	}

	/// <summary>
	/// Read the packets of a tile part
	/// </summary>
	private bool readPackets(Stream stream,int tileIndex,int remaining)
	{
		Pool tile=header.Tiles[tileIndex];
		while (remaining>0)
		{
			// Peak selects the component and Total the resolution of the next packet; nextPacket
			// advances both, and Epoch, in the tile's progression order.
			Node2 component=tile.Nodes[tile.Peak];
			Link2 resolution=component.Links[tile.Total];
			SubbandSet bands=resolution.Bands;
			// The bit reader gets the byte budget before the header, and the value End returns
			// becomes the budget left for the body, from which the blocks' data lengths are
			// subtracted.
			BitInputReader.Begin(remaining);
			if (!readPacketHeader(stream,tile,bands))
				return false;
			remaining=BitInputReader.End(stream);
			// Each packet body is read right after its header, so a block's arithmetic decoder
			// takes its data from the stream at that point.
			decodePacketBody(stream,component,resolution,bands,tile.Total,ref remaining);
			nextPacket(tile);
		}
		return true;
	}

	/// <summary>
	/// Move to the next packet in the progression order
	/// </summary>
	private void nextPacket(Pool tile)
	{
		// Cursor is the progression byte from COD. Case 0 advances the component fastest, then the
		// resolution, then Epoch; case 1 goes component, Epoch, resolution; case 2 goes Epoch,
		// component, resolution; cases 3 and 4 go Epoch, resolution, component. Total wraps after
		// Spare and Epoch at Limit, and any other Cursor value leaves the position unchanged.
		switch (tile.Cursor)
		{
			case 0:
				tile.Peak++;
				if (tile.Peak==header.ComponentCount)
				{
					tile.Peak=0;
					tile.Total++;
					if (tile.Total==tile.Spare+1)
					{
						tile.Total=0;
						tile.Epoch++;
						if (tile.Epoch==tile.Limit)
							tile.Epoch=0;
					}
				}
				break;
			case 1:
				tile.Peak++;
				if (tile.Peak==header.ComponentCount)
				{
					tile.Peak=0;
					tile.Epoch++;
					if (tile.Epoch==tile.Limit)
					{
						tile.Epoch=0;
						tile.Total++;
						if (tile.Total==tile.Spare+1)
							tile.Total=0;
					}
				}
				break;
			case 2:
				tile.Epoch++;
				if (tile.Epoch==tile.Limit)
				{
					tile.Epoch=0;
					tile.Peak++;
					if (tile.Peak==header.ComponentCount)
					{
						tile.Peak=0;
						tile.Total++;
						if (tile.Total==tile.Spare+1)
							tile.Total=0;
					}
				}
				break;
			case 3:
			case 4:
				tile.Epoch++;
				if (tile.Epoch==tile.Limit)
				{
					tile.Epoch=0;
					tile.Total++;
					if (tile.Total==tile.Spare+1)
					{
						tile.Total=0;
						tile.Peak++;
						if (tile.Peak==header.ComponentCount)
							tile.Peak=0;
					}
				}
				break;
		}
	}

	/// <summary>
	/// Decode the code blocks included in a packet
	/// </summary>
	private bool decodePacketBody(Stream stream,Node2 component,Link2 resolution,SubbandSet bands,int resolutionIndex,ref int remaining)
	{
		// Resolution 0 has one band and higher resolutions three. Only blocks with a positive
		// Inclusion in this packet are decoded; they are then marked Included, so later packets
		// read a single inclusion bit for them.
		for (int bandIndex=0;bandIndex<(resolutionIndex==0 ? 1 : 3);bandIndex++)
		{
			Subband band=bands.Subbands[bandIndex];
			for (int row=0;row<band.Rank;row++)
			{
				for (int column=0;column<band.Stride;column++)
				{
					CodeBlock block=band.Tiles[row*band.Stride+column];
					if (block.Inclusion>0)
					{
						decodeCodeBlock(stream,block,component,bandIndex,resolutionIndex);
						remaining=remaining-block.DataLength;
						block.Included=true;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Decode the coding passes of a code block
	/// </summary>
	private void decodeCodeBlock(Stream stream,CodeBlock block,Node2 component,int bandIndex,int resolutionIndex)
	{
		prepareDecoder(stream,block);
		// Passes follow the cyclic order kept in block.Pass, which starts at Cleanup and carries
		// over from one packet to the next.
		for (int pass=0;pass<block.PassCount;pass++)
			decodePass(stream,block,block.Pass,component,bandIndex,resolutionIndex);
		block.Decoder.Finish();
	}

	/// <summary>
	/// Create the arithmetic decoder of a code block or feed it more data
	/// </summary>
	private void prepareDecoder(Stream stream,CodeBlock block)
	{
		// A block already seen in an earlier packet keeps its decoder and contexts; its new bytes
		// are appended, so decoding continues where the last packet stopped.
		if (block.Decoder!=null)
		{
			block.Decoder.Append(block.DataLength);
			return;
		}
		block.Decoder=new ArithmeticDecoder();
		block.Decoder.Initialize(stream,block.DataLength);
		block.Decoder.Start();
		// Nineteen contexts are created; contexts 0, 17 (the run flag in cleanupPass) and 18 (the
		// run position bits) start in the given states, and the others in state 0.
		block.Contexts=new ContextStates(19);
		block.Contexts.SetState(0,4,0);
		block.Contexts.SetState(17,3,0);
		block.Contexts.SetState(18,46,0);
	}

	/// <summary>
	/// Decode one coding pass
	/// </summary>
	private bool decodePass(Stream stream,CodeBlock block,LevelMode pass,Node2 component,int bandIndex,int resolutionIndex)
	{
		// Cleanup resets the block to significance propagation; the other two passes advance by
		// incrementing the enum.
		switch (pass)
		{
			case LevelMode.SignificancePropagation:
				significancePass(block,component,bandIndex,resolutionIndex);
				block.Pass++;
				break;
			case LevelMode.MagnitudeRefinement:
				refinementPass(block,component,bandIndex,resolutionIndex);
				block.Pass++;
				break;
			case LevelMode.Cleanup:
				cleanupPass(block,component,bandIndex,resolutionIndex);
				block.Pass=LevelMode.SignificancePropagation;
				break;
		}
		return true;
	}

	/// <summary>
	/// Significance propagation pass
	/// </summary>
	private void significancePass(CodeBlock block,Node2 component,int bandIndex,int resolutionIndex)
	{
		// Each coefficient's Width holds flags: bit 0 significant, bit 1 coded in the current
		// plane, bit 2 significant but not yet refined, bit 7 negative. Size collects the
		// magnitude bits and Planes counts the planes coded.
		ImageSize[] coefficients=block.Coefficients;
		int stride=(int)Math.Pow(2d,component.Priority);
		int y=block.Y0;
		// Coefficients are scanned in stripes of four rows, column by column within a stripe;
		// stripeStart advances by four rows of 2^Priority entries.
		int stripeStart=0;
		while (y<block.Y1)
		{
			int columnStart=stripeStart;
			for (int x=block.X0;x<block.X1;x++,columnStart++)
			{
				int index=columnStart;
				for (int line=0;line<4&&y+line<block.Y1;line++,index+=stride)
				{
					// Only coefficients that are not yet significant are candidates in this pass.
					if ((coefficients[index].Width&1)==0)
					{
						int horizontal=0,vertical=0,diagonal=0;
						// Sign sums start at 2, the neutral value, and move by one per significant
						// neighbour, giving indices 0 to 4 into SignContexts.
						int horizontalSign=2,verticalSign=2;
						if (x>block.X0)
						{
							if ((coefficients[index-1].Width&1)!=0)
							{
								horizontal++;
								horizontalSign+=(coefficients[index-1].Width&128)!=0 ? -1 : 1;
							}
							if (y+line>block.Y0)
								diagonal+=coefficients[index-stride-1].Width&1;
							if (y+line<block.Y1-1)
								diagonal+=coefficients[index+stride-1].Width&1;
						}
						if (x<block.X1-1)
						{
							if ((coefficients[index+1].Width&1)!=0)
							{
								horizontal++;
								horizontalSign+=(coefficients[index+1].Width&128)!=0 ? -1 : 1;
							}
							if (y+line>block.Y0)
								diagonal+=coefficients[index-stride+1].Width&1;
							if (y+line<block.Y1-1)
								diagonal+=coefficients[index+stride+1].Width&1;
						}
						if (y+line>block.Y0&&(coefficients[index-stride].Width&1)!=0)
						{
							vertical++;
							verticalSign+=(coefficients[index-stride].Width&128)!=0 ? -1 : 1;
						}
						if (y+line<block.Y1-1&&(coefficients[index+stride].Width&1)!=0)
						{
							vertical++;
							verticalSign+=(coefficients[index+stride].Width&128)!=0 ? -1 : 1;
						}
						// Neighbour counts pick the context; the lowest resolution uses table
						// column 1, higher ones their band index.
						int context=CodingTables.SignificanceContexts[horizontal,vertical,diagonal,resolutionIndex==0 ? 1 : bandIndex];
						// Context 0 means no significant neighbour, so the coefficient is left for
						// the cleanup pass.
						if (context!=0)
						{
							if (block.Decoder.DecodeBit((uint)context,block.Contexts)!=0)
							{
								// The value 5 sets the significant and not-yet-refined bits, and
								// the new magnitude bit is 1.
								coefficients[index].Width|=5;
								coefficients[index].Size=coefficients[index].Size<<1|1;
								context=CodingTables.SignContexts[horizontalSign,verticalSign,0];
								int signFlip=CodingTables.SignContexts[horizontalSign,verticalSign,1];
								// The second SignContexts entry is XORed with the decoded bit to
								// give the sign.
								if ((block.Decoder.DecodeBit((uint)context,block.Contexts)^signFlip)!=0)
									coefficients[index].Width|=128;
							}
							coefficients[index].Planes++;
							// Bit 1 marks the coefficient as coded in this plane, so the cleanup
							// pass skips it.
							coefficients[index].Width|=2;
						}
					}
				}
			}
			y+=4;
			stripeStart+=4<<component.Priority;
		}
	}

	/// <summary>
	/// Magnitude refinement pass
	/// </summary>
	private void refinementPass(CodeBlock block,Node2 component,int bandIndex,int resolutionIndex)
	{
		ImageSize[] coefficients=block.Coefficients;
		int stride=(int)Math.Pow(2d,component.Priority);
		int y=block.Y0;
		int stripeStart=0;
		while (y<block.Y1)
		{
			int columnStart=stripeStart;
			for (int x=block.X0;x<block.X1;x++,columnStart++)
			{
				int index=columnStart;
				for (int line=0;line<4&&y+line<block.Y1;line++,index+=stride)
				{
					// Only significant coefficients that were not coded earlier in this plane are
					// refined.
					if ((coefficients[index].Width&1)!=0&&(coefficients[index].Width&2)==0)
					{
						int context;
						// Bit 2 set means this is the first refinement since becoming significant:
						// context 15 with any significant neighbour, 14 without; later refinements
						// use 16.
						if ((coefficients[index].Width&4)!=0)
						{
							int neighbours=0;
							if (x>block.X0)
							{
								neighbours+=coefficients[index-1].Width&1;
								if (y+line>block.Y0)
									neighbours+=coefficients[index-stride-1].Width&1;
								if (y+line<block.Y1-1)
									neighbours+=coefficients[index+stride-1].Width&1;
							}
							if (x<block.X1-1)
							{
								neighbours+=coefficients[index+1].Width&1;
								if (y+line>block.Y0)
									neighbours+=coefficients[index-stride+1].Width&1;
								if (y+line<block.Y1-1)
									neighbours+=coefficients[index+stride+1].Width&1;
							}
							if (y+line>block.Y0)
								neighbours+=coefficients[index-stride].Width&1;
							if (y+line<block.Y1-1)
								neighbours+=coefficients[index+stride].Width&1;
							context=neighbours!=0 ? 15 : 14;
						}
						else
							context=16;
						coefficients[index].Size=coefficients[index].Size<<1|block.Decoder.DecodeBit((uint)context,block.Contexts);
						coefficients[index].Planes++;
						coefficients[index].Width|=2;
						// Clearing bit 2 makes the next refinement of this coefficient use context
						// 16.
						coefficients[index].Width&=-5;
					}
				}
			}
			y+=4;
			stripeStart+=4<<component.Priority;
		}
	}

	/// <summary>
	/// Cleanup pass
	/// </summary>
	private void cleanupPass(CodeBlock block,Node2 component,int bandIndex,int resolutionIndex)
	{
		ImageSize[] coefficients=block.Coefficients;
		int stride=(int)Math.Pow(2d,component.Priority);
		int y=block.Y0;
		int stripeStart=0;
		while (y<block.Y1)
		{
			int columnStart=stripeStart;
			for (int x=block.X0;x<block.X1;x++,columnStart++)
			{
				int line=0;
				int index;
				// Run mode applies to a full column of four when none of the four was coded in
				// this plane and none of their eight neighbours, including the rows just above and
				// below the stripe, is significant.
				bool runMode=y+3<block.Y1
					&&(coefficients[columnStart].Width&2)==0&&(coefficients[columnStart+stride].Width&2)==0
					&&(coefficients[columnStart+2*stride].Width&2)==0&&(coefficients[columnStart+3*stride].Width&2)==0
					&&(x==block.X0||y==block.Y0||(coefficients[columnStart-stride-1].Width&1)==0)
					&&(y==block.Y0||(coefficients[columnStart-stride].Width&1)==0)
					&&(x==block.X1-1||y==block.Y0||(coefficients[columnStart-stride+1].Width&1)==0)
					&&(x==block.X0||((coefficients[columnStart-1].Width&1)==0&&(coefficients[columnStart+stride-1].Width&1)==0
						&&(coefficients[columnStart+2*stride-1].Width&1)==0&&(coefficients[columnStart+3*stride-1].Width&1)==0))
					&&(x==block.X1-1||((coefficients[columnStart+1].Width&1)==0&&(coefficients[columnStart+stride+1].Width&1)==0
						&&(coefficients[columnStart+2*stride+1].Width&1)==0&&(coefficients[columnStart+3*stride+1].Width&1)==0))
					&&(x==block.X0||y+4==block.Y1||(coefficients[columnStart+4*stride-1].Width&1)==0)
					&&(y+4==block.Y1||(coefficients[columnStart+4*stride].Width&1)==0)
					&&(x==block.X1-1||y+4==block.Y1||(coefficients[columnStart+4*stride+1].Width&1)==0);
				if (runMode)
				{
					if (block.Decoder.DecodeBit(17u,block.Contexts)!=0)
					{
						line=block.Decoder.DecodeBit(18u,block.Contexts);
						line=line<<1|block.Decoder.DecodeBit(18u,block.Contexts);
						index=columnStart;
						for (int skipped=0;skipped<line;skipped++,index+=stride)
							coefficients[index].Planes++;
						coefficients[index].Width|=5;
						coefficients[index].Size=coefficients[index].Size<<1|1;
						coefficients[index].Planes++;
						// The run's first significant coefficient has its sign decoded with the
						// neutral sign context, as if no neighbour were significant.
						int context=CodingTables.SignContexts[2,2,0];
						int signFlip=CodingTables.SignContexts[2,2,1];
						if ((block.Decoder.DecodeBit((uint)context,block.Contexts)^signFlip)!=0)
							coefficients[index].Width|=128;
						// line now points past the coefficient found, so the normal loop below
						// handles the rest of the column.
						line++;
					}
					else
					{
						index=columnStart;
						for (line=0;line<4;line++,index+=stride)
							coefficients[index].Planes++;
						// All four were handled by the run bit, so the normal loop below does
						// nothing for this column.
						line=4;
					}
				}
				// line<<Priority equals line*stride, since stride is 2^Priority.
				index=columnStart+(line<<component.Priority);
				for (;line<4&&y+line<block.Y1;line++,index+=stride)
				{
					// Coefficients already coded in this plane are skipped and have bit 1 cleared,
					// ready for the next plane.
					if ((coefficients[index].Width&2)==0)
					{
						int horizontal=0,vertical=0,diagonal=0;
						int horizontalSign=2,verticalSign=2;
						if (x>block.X0)
						{
							if ((coefficients[index-1].Width&1)!=0)
							{
								horizontal++;
								horizontalSign+=(coefficients[index-1].Width&128)!=0 ? -1 : 1;
							}
							if (y+line>block.Y0)
								diagonal+=coefficients[index-stride-1].Width&1;
							if (y+line<block.Y1-1)
								diagonal+=coefficients[index+stride-1].Width&1;
						}
						if (x<block.X1-1)
						{
							if ((coefficients[index+1].Width&1)!=0)
							{
								horizontal++;
								horizontalSign+=(coefficients[index+1].Width&128)!=0 ? -1 : 1;
							}
							if (y+line>block.Y0)
								diagonal+=coefficients[index-stride+1].Width&1;
							if (y+line<block.Y1-1)
								diagonal+=coefficients[index+stride+1].Width&1;
						}
						if (y+line>block.Y0&&(coefficients[index-stride].Width&1)!=0)
						{
							vertical++;
							verticalSign+=(coefficients[index-stride].Width&128)!=0 ? -1 : 1;
						}
						if (y+line<block.Y1-1&&(coefficients[index+stride].Width&1)!=0)
						{
							vertical++;
							verticalSign+=(coefficients[index+stride].Width&128)!=0 ? -1 : 1;
						}
						int context=CodingTables.SignificanceContexts[horizontal,vertical,diagonal,resolutionIndex==0 ? 1 : bandIndex];
						if (block.Decoder.DecodeBit((uint)context,block.Contexts)!=0)
						{
							coefficients[index].Width|=5;
							coefficients[index].Size=coefficients[index].Size<<1|1;
							context=CodingTables.SignContexts[horizontalSign,verticalSign,0];
							int signFlip=CodingTables.SignContexts[horizontalSign,verticalSign,1];
							if ((block.Decoder.DecodeBit((uint)context,block.Contexts)^signFlip)!=0)
								coefficients[index].Width|=128;
						}
						coefficients[index].Planes++;
					}
					else
						coefficients[index].Width&=-3;
				}
			}
			y+=4;
			stripeStart+=4<<component.Priority;
		}
	}

	/// <summary>
	/// Read the header of a packet
	/// </summary>
	private bool readPacketHeader(Stream stream,Pool tile,SubbandSet bands)
	{
		int present=0;
		// A zero first bit marks an empty packet: every block of the resolution is set not
		// included and no block entries follow.
		if (!BitInputReader.ReadBits(stream,1,ref present))
			return false;
		if (present==0)
		{
			clearInclusion(tile,bands);
			return true;
		}
		if (!readCodeBlockHeaders(stream,tile,bands))
			return false;
		return true;
	}

	/// <summary>
	/// Mark all code blocks of an empty packet as not included
	/// </summary>
	private void clearInclusion(Pool tile,SubbandSet bands)
	{
		for (int bandIndex=0;bandIndex<(tile.Total==0 ? 1 : 3);bandIndex++)
		{
			Subband band=bands.Subbands[bandIndex];
			for (int row=0;row<band.Rank;row++)
			{
				for (int column=0;column<band.Stride;column++)
					band.Tiles[row*band.Stride+column].Inclusion=0;
			}
		}
	}

	/// <summary>
	/// Read the code block entries of a packet header
	/// </summary>
	private bool readCodeBlockHeaders(Stream stream,Pool tile,SubbandSet bands)
	{
		for (int bandIndex=0;bandIndex<(tile.Total==0 ? 1 : 3);bandIndex++)
		{
			Subband band=bands.Subbands[bandIndex];
			for (int row=0;row<band.Rank;row++)
			{
				for (int column=0;column<band.Stride;column++)
				{
					CodeBlock block=band.Tiles[row*band.Stride+column];
					// Blocks with no area, at band edges, get Inclusion 0 and read no bits.
					if (block.X0>=block.X1||block.Y0>=block.Y1)
						block.Inclusion=0;
					else
					{
						if (!readInclusion(stream,tile,band,block,column,row))
							return false;
						if (block.Inclusion>0)
						{
							if (!readCodeBlockInfo(stream,tile,band,block,column,row))
								return false;
						}
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Read whether a code block is included in the packet
	/// </summary>
	private bool readInclusion(Stream stream,Pool tile,Subband band,CodeBlock block,int column,int row)
	{
		int bit=0;
		// Once a block has been included, a single bit says whether it contributes to this packet.
		if (block.Included)
		{
			if (!BitInputReader.ReadBits(stream,1,ref bit))
				return false;
			block.Inclusion=bit;
			return true;
		}
		int value=0;
		int levelStart=0;
		int level;
		// Otherwise the inclusion tag tree in Slots is walked from the root level Mode down to the
		// leaf. Zero bits raise a node's value and a one bit marks it known, and reading stops
		// once the value passes the current layer Epoch.
		for (level=band.Mode;level>=0;level--)
		{
			// Level sizes are the block grid divided by 2^level and rounded up; levelStart adds up
			// the node counts of the levels already passed.
			int levelWidth=StreamHelpers.CeilingShiftDivide(band.Stride,level);
			int levelHeight=StreamHelpers.CeilingShiftDivide(band.Rank,level);
			int node=levelStart+(row>>level)*levelWidth+(column>>level);
			// A node that is not yet known and still zero starts from its parent's value.
			if (!band.Slots[node].IsValid&&band.Slots[node].Value==0)
				band.Slots[node].Value=value;
			else
				value=band.Slots[node].Value;
			while (!band.Slots[node].IsValid&&value<=tile.Epoch)
			{
				if (!BitInputReader.ReadBits(stream,1,ref bit))
					return false;
				if (bit==1)
					band.Slots[node].IsValid=true;
				else
					value++;
			}
			band.Slots[node].Value=value;
			if (value>tile.Epoch)
				break;
			levelStart+=levelWidth*levelHeight;
		}
		// The block is included only if every level down to the leaf resolved within the current
		// layer, which leaves level at -1.
		block.Inclusion=level<0 ? 1 : 0;
		return true;
	}

	/// <summary>
	/// Read the zero bit planes, pass count and data length of a code block
	/// </summary>
	private bool readCodeBlockInfo(Stream stream,Pool tile,Subband band,CodeBlock block,int column,int row)
	{
		int bit=0;
		// On first inclusion the zero bit plane tree in Buffers is decoded fully down to the leaf,
		// with no layer limit, giving ZeroBitPlanes.
		if (!block.Included)
		{
			int value=0;
			int levelStart=0;
			for (int level=band.Mode;level>=0;level--)
			{
				int levelWidth=StreamHelpers.CeilingShiftDivide(band.Stride,level);
				int levelHeight=StreamHelpers.CeilingShiftDivide(band.Rank,level);
				int node=levelStart+(row>>level)*levelWidth+(column>>level);
				if (!band.Buffers[node].IsValid&&band.Buffers[node].Value==0)
					band.Buffers[node].Value=value;
				else
					value=band.Buffers[node].Value;
				while (!band.Buffers[node].IsValid)
				{
					if (!BitInputReader.ReadBits(stream,1,ref bit))
						return false;
					if (bit==1)
						band.Buffers[node].IsValid=true;
					else
						value++;
				}
				band.Buffers[node].Value=value;
				levelStart+=levelWidth*levelHeight;
			}
			block.ZeroBitPlanes=value;
		}
		int passes=0;
		if (!readPassCount(stream,ref passes))
			return false;
		block.PassCount=passes;
		// Each 1 bit raises the block's LengthBits, which starts at 3 and persists across packets.
		while (true)
		{
			if (!BitInputReader.ReadBits(stream,1,ref bit))
				return false;
			if (bit==0)
				break;
			block.LengthBits++;
		}
		int lengthBits=block.LengthBits;
		// The data length takes LengthBits plus floor(log2(passes)) bits. Example: LengthBits 3
		// and 5 passes give 3+2=5 bits.
		int remainingPasses=block.PassCount>>1;
		while (remainingPasses!=0)
		{
			lengthBits++;
			remainingPasses>>=1;
		}
		if (!BitInputReader.ReadBits(stream,lengthBits,ref bit))
			return false;
		// The value read becomes DataLength, the byte count that decodePacketBody subtracts from
		// the packet budget.
		block.DataLength=bit;
		return true;
	}

	/// <summary>
	/// Read the number of coding passes
	/// </summary>
	private bool readPassCount(Stream stream,ref int passes)
	{
		// Variable-length code: 0 means 1 pass and 10 means 2. Then 11 plus two bits 0 to 2 gives
		// 3 to 5, and 1111 plus five bits below 31 gives 6 to 36. Otherwise seven more bits give
		// 37 to 164.
		int value=0;
		if (!BitInputReader.ReadBits(stream,1,ref value))
			return false;
		if (value==0)
		{
			passes=1;
			return true;
		}
		if (!BitInputReader.ReadBits(stream,1,ref value))
			return false;
		if (value==0)
		{
			passes=2;
			return true;
		}
		if (!BitInputReader.ReadBits(stream,2,ref value))
			return false;
		if (value<3)
		{
			passes=3+value;
			return true;
		}
		if (!BitInputReader.ReadBits(stream,5,ref value))
			return false;
		if (value<31)
			passes=6+value;
		else
		{
			if (!BitInputReader.ReadBits(stream,7,ref value))
				return false;
			passes=37+value;
		}
		return true;
	}

	/// <summary>
	/// Set up the bounds and buffers of a tile
	/// </summary>
	private bool initTile(Stream stream,int tileIndex)
	{
		Pool tile=header.Tiles[tileIndex];
		// Tiles are numbered row by row, and each tile's bounds are its grid cell clipped to the
		// image area. Example: TileWidth 256, offsets 0, Width 600 and column 2 give Tail 512 and
		// Capacity 600.
		int row=tileIndex/header.TilesAcross;
		int column=tileIndex%header.TilesAcross;
		tile.Tail=Math.Max(header.TileXOffset+column*header.TileWidth,header.XOffset);
		tile.Used=Math.Max(header.TileYOffset+row*header.TileHeight,header.YOffset);
		tile.Capacity=Math.Min(header.TileXOffset+(column+1)*header.TileWidth,header.Width);
		tile.Free=Math.Min(header.TileYOffset+(row+1)*header.TileHeight,header.Height);
		// Spare collects the largest level count among the components, for the resolution wrap in
		// nextPacket.
		tile.Spare=0;
		for (uint index=0;index<header.ComponentCount;index++)
			initComponent(tile,index);
		return true;
	}

	/// <summary>
	/// Set up the bounds and buffers of a tile component
	/// </summary>
	private void initComponent(Pool tile,uint index)
	{
		Node2 component=tile.Nodes[index];
		tile.Spare=Math.Max(tile.Spare,component.Score);
		// Component bounds are the tile bounds divided by the subsampling factors Kind and Flags,
		// rounded up.
		component.Start=StreamHelpers.CeilDivide(tile.Tail,component.Kind);
		component.End=StreamHelpers.CeilDivide(tile.Capacity,component.Kind);
		component.Lap=StreamHelpers.CeilDivide(tile.Used,component.Flags);
		component.Phase=StreamHelpers.CeilDivide(tile.Free,component.Flags);
		// Samples holds one full-size plane for the tile-component, and every level is rebuilt in
		// place inside it.
		component.Samples=new int[(component.End-component.Start)*(component.Phase-component.Lap)];
		component.Extras=new int[Math.Max(component.End-component.Start,component.Phase-component.Lap)+8];
		for (uint level=0;level<=component.Score;level++)
			initResolution(component,level);
	}

	/// <summary>
	/// Set up the bounds of a resolution level and its bands
	/// </summary>
	private void initResolution(Node2 component,uint level)
	{
		Link2 resolution=component.Links[level];
		// Links[0] and Links[1] both use shift Score, so Links[level] for level 1 and up has the
		// bounds of the image that level's bands are merged with. Example: Score 3 gives shifts 3,
		// 3, 2 and 1 for levels 0 to 3.
		int shift=level==0 ? component.Score : (int)(component.Score-level+1);
		resolution.X0=StreamHelpers.CeilingShiftDivide(component.Start,shift);
		resolution.X1=StreamHelpers.CeilingShiftDivide(component.End,shift);
		resolution.Y0=StreamHelpers.CeilingShiftDivide(component.Lap,shift);
		resolution.Y1=StreamHelpers.CeilingShiftDivide(component.Phase,shift);
		if (level==0)
		{
			resolution.BandX0[0]=resolution.X0;
			resolution.BandX1[0]=resolution.X1;
			resolution.BandY0[0]=resolution.Y0;
			resolution.BandY1[0]=resolution.Y1;
		}
		else
		{
			// High-band bounds subtract half a step, 2^(shift-1), before dividing. Band entries 0
			// and 2 share this column range, and entries 1 and 2 share the matching row range
			// below.
			resolution.BandX0[0]=resolution.BandX0[2]=
				StreamHelpers.CeilingShiftDivide(component.Start-(int)Math.Pow(2d,shift-1),shift);
			resolution.BandX1[0]=resolution.BandX1[2]=
				StreamHelpers.CeilingShiftDivide(component.End-(int)Math.Pow(2d,shift-1),shift);
			resolution.BandY0[0]=resolution.Y0;
			resolution.BandY1[0]=resolution.Y1;
			resolution.BandX0[1]=resolution.X0;
			resolution.BandX1[1]=resolution.X1;
			resolution.BandY0[1]=resolution.BandY0[2]=
				StreamHelpers.CeilingShiftDivide(component.Lap-(int)Math.Pow(2d,shift-1),shift);
			resolution.BandY1[1]=resolution.BandY1[2]=
				StreamHelpers.CeilingShiftDivide(component.Phase-(int)Math.Pow(2d,shift-1),shift);
		}
		resolution.Bands=new SubbandSet();
		resolution.Bands.X0=resolution.X0;
		resolution.Bands.X1=resolution.X1;
		resolution.Bands.Y0=resolution.Y0;
		resolution.Bands.Y1=resolution.Y1;
		initSubbands(component,resolution,level);
	}

	/// <summary>
	/// Create the bands of a resolution level
	/// </summary>
	private void initSubbands(Node2 component,Link2 resolution,uint level)
	{
		int count=level==0 ? 1 : 3;
		resolution.Bands.Subbands=new Subband[count];
		for (int index=0;index<count;index++)
		{
			Subband band=resolution.Bands.Subbands[index]=new Subband();
			// The band's first column, end column, first row and end row go into Width, Height,
			// Depth and Offset.
			band.Width=resolution.BandX0[index];
			band.Height=resolution.BandX1[index];
			band.Depth=resolution.BandY0[index];
			band.Offset=resolution.BandY1[index];
			// Stride and Rank are the size of the grid of blocks, 2^Priority wide and 2^Timeout
			// high, that touch the band. Example: columns 5 to 40 with 16-wide blocks give
			// ceil(40/16)-floor(5/16)=3.
			band.Stride=StreamHelpers.CeilingShiftDivide(band.Height,component.Priority)
				-StreamHelpers.DivideByPowerOfTwo(band.Width,component.Priority);
			band.Rank=StreamHelpers.CeilingShiftDivide(band.Offset,component.Timeout)
				-StreamHelpers.DivideByPowerOfTwo(band.Depth,component.Timeout);
			// Mode becomes the ceiling of log2 of the larger grid side. Example: a 5x3 grid gives
			// Mode 3.
			int largest=Math.Max(band.Stride,band.Rank);
			band.Mode=0;
			largest--;
			while (largest>0)
			{
				band.Mode++;
				largest>>=1;
			}
			initTagTrees(band);
			initCodeBlocks(component,band);
		}
	}

	/// <summary>
	/// Create the inclusion and zero bit plane tag trees of a band
	/// </summary>
	private void initTagTrees(Subband band)
	{
		int count=0;
		// Node count over all tree levels; a 5x3 grid has levels of 1x1, 2x1, 3x2 and 5x3 nodes,
		// 24 in all.
		for (int level=band.Mode;level>=0;level--)
			count+=StreamHelpers.CeilingShiftDivide(band.Stride,level)*StreamHelpers.CeilingShiftDivide(band.Rank,level);
		band.Slots=new ValidityInfo[count];
		band.Buffers=new ValidityInfo[count];
		for (int index=0;index<count;index++)
		{
			band.Slots[index].IsValid=band.Buffers[index].IsValid=false;
			band.Slots[index].Value=band.Buffers[index].Value=0;
		}
	}

	/// <summary>
	/// Create the code blocks of a band
	/// </summary>
	private void initCodeBlocks(Node2 component,Subband band)
	{
		band.Tiles=new CodeBlock[band.Stride*band.Rank];
		for (int index=0;index<band.Stride*band.Rank;index++)
			band.Tiles[index]=new CodeBlock();
		int firstColumn=StreamHelpers.DivideByPowerOfTwo(band.Width,component.Priority);
		int firstRow=StreamHelpers.DivideByPowerOfTwo(band.Depth,component.Timeout);
		CodeBlock[] blocks=band.Tiles;
		uint blockWidth=(uint)Math.Pow(2d,component.Priority);
		uint blockHeight=(uint)Math.Pow(2d,component.Timeout);
		int blockIndex=0;
		for (int row=0;row<band.Rank;row++)
		{
			for (int column=0;column<band.Stride;column++)
			{
				// Each block is its grid cell clipped to the band, so the first and last block in
				// a row or column may be smaller.
				blocks[blockIndex].X0=Math.Max(band.Width,(firstColumn+column)<<component.Priority);
				blocks[blockIndex].X1=(int)Math.Min(band.Height,blocks[blockIndex].X0+blockWidth);
				blocks[blockIndex].Y0=Math.Max(band.Depth,(firstRow+row)<<component.Timeout);
				blocks[blockIndex].Y1=(int)Math.Min(band.Offset,blocks[blockIndex].Y0+blockHeight);
				blocks[blockIndex].Included=false;
				// LengthBits starts at 3 and Pass at Cleanup, the first pass decoded for each
				// block.
				blocks[blockIndex].LengthBits=3;
				blocks[blockIndex].Pass=LevelMode.Cleanup;
				blocks[blockIndex].ZeroBitPlanes=0;
				// The coefficient array has the full nominal block size, so the pass loops can use
				// one fixed row stride.
				initCoefficients(blocks[blockIndex],blockWidth*blockHeight);
				blockIndex++;
			}
		}
	}

	/// <summary>
	/// Create the cleared coefficients of a code block
	/// </summary>
	private void initCoefficients(CodeBlock block,uint count)
	{
		block.Coefficients=new ImageSize[(int)count];
		for (int index=0;index<count;index++)
		{
			block.Coefficients[index].Width=0;
			block.Coefficients[index].Planes=0;
			block.Coefficients[index].Size=0;
		}
	}

	/// <summary>
	/// Read the body of a marker segment
	/// </summary>
	private bool readMarkerSegment(Stream stream,int marker,int length)
	{
		switch (marker)
		{
			// Delimiting markers have no body to read.
			case SOC:
			case SOT:
			case SOD:
			case EOC:
			case EPH:
				break;
			case SIZ:
				if (!readSiz(stream))
					return false;
				break;
			case COD:
				if (!readCod(stream))
					return false;
				break;
			case COC:
				if (!readCoc(stream))
					return false;
				break;
			case QCD:
				if (!readQcd(stream,length))
					return false;
				break;
			case QCC:
				if (!readQcc(stream,length))
					return false;
				break;
			case RGN:
			case POC:
			case TLM:
			case PLM:
			case PLT:
			case PPM:
			case PPT:
			case SOP:
			case COM:
				// Segments this decoder does not act on are skipped by their length.
				skipSegment(stream,length);
				break;
			default:
				// Any other marker aborts reading.
				return false;
		}
		return true;
	}

	/// <summary>
	/// Read the image and tile size segment
	/// </summary>
	private bool readSiz(Stream stream)
	{
		int capabilities=0,width=0,height=0,xOffset=0,yOffset=0;
		int tileWidth=0,tileHeight=0,tileXOffset=0,tileYOffset=0,components=0;
		// Fields in order: capabilities, image width and height, image offsets, tile width and
		// height, tile offsets, then the component count.
		if (!(StreamHelpers.TryReadUInt16(stream,ref capabilities)&&StreamHelpers.TryReadUInt32(stream,ref width)
			&&StreamHelpers.TryReadUInt32(stream,ref height)&&StreamHelpers.TryReadUInt32(stream,ref xOffset)
			&&StreamHelpers.TryReadUInt32(stream,ref yOffset)&&StreamHelpers.TryReadUInt32(stream,ref tileWidth)
			&&StreamHelpers.TryReadUInt32(stream,ref tileHeight)&&StreamHelpers.TryReadUInt32(stream,ref tileXOffset)
			&&StreamHelpers.TryReadUInt32(stream,ref tileYOffset))||!StreamHelpers.TryReadUInt16(stream,ref components))
			return false;
		header.SetSize(width,height,xOffset,yOffset,tileWidth,tileHeight,tileXOffset,tileYOffset,components);
		return readComponentSizes(stream);
	}

	/// <summary>
	/// Read the precision and sampling of every component
	/// </summary>
	private bool readComponentSizes(Stream stream)
	{
		// Component parameters are set on tile 0 and each other tile then receives a Clone of
		// them.
		header.CreateTiles(header.TilesAcross*header.TilesDown);
		int precision=0,horizontalSeparation=0,verticalSeparation=0;
		for (int index=0;index<header.ComponentCount;index++)
		{
			if (!(StreamHelpers.TryReadByte(stream,ref precision)&&StreamHelpers.TryReadByte(stream,ref horizontalSeparation))
				||!StreamHelpers.TryReadByte(stream,ref verticalSeparation))
				return false;
			Node2 component=header.Tiles[0].Nodes[index];
			component.Id=precision;
			component.Kind=horizontalSeparation;
			component.Flags=verticalSeparation;
			// Bit 7 of the precision byte goes to IsActive and the low seven bits plus one to Id;
			// e.g. 0x87 gives IsActive true and Id 8.
			component.IsActive=(component.Id&128)!=0;
			component.Id=(component.Id&127)+1;
			for (int tile=1;tile<header.TilesAcross*header.TilesDown;tile++)
				header.Tiles[tile].Nodes[index]=(Node2)header.Tiles[0].Nodes[index].Clone();
		}
		return true;
	}

	/// <summary>
	/// Skip the body of a marker segment
	/// </summary>
	private void skipSegment(Stream stream,int length)
	{
		// length counts its own two bytes, so length-2 body bytes remain to skip.
		for (int index=0;index<length-2;index++)
			stream.ReadByte();
	}

	/// <summary>
	/// Read the coding style default segment
	/// </summary>
	private bool readCod(Stream stream)
	{
		int style=0,progression=0,layers=0,multipleComponent=0,levels=0;
		int blockWidth=0,blockHeight=0,blockStyle=0,filter=0;
		// Fields in order: coding style, progression, layer count, component transform flag, level
		// count, block width and height, block style and filter.
		if (!(StreamHelpers.TryReadByte(stream,ref style)&&StreamHelpers.TryReadByte(stream,ref progression)
			&&StreamHelpers.TryReadUInt16(stream,ref layers)&&StreamHelpers.TryReadByte(stream,ref multipleComponent)
			&&StreamHelpers.TryReadByte(stream,ref levels)&&StreamHelpers.TryReadByte(stream,ref blockWidth)
			&&StreamHelpers.TryReadByte(stream,ref blockHeight)&&StreamHelpers.TryReadByte(stream,ref blockStyle))
			||!StreamHelpers.TryReadByte(stream,ref filter))
			return false;
		// Block size exponents are stored minus 2. Example: a stored 4 gives 6, for blocks 64
		// samples wide.
		blockWidth+=2;
		blockHeight+=2;
		Link2[] resolutions=readPrecincts(stream,style,levels);
		for (int tile=0;tile<header.TilesAcross*header.TilesDown;tile++)
		{
			// Progression, layer count and the transform flag are set per tile; the rest is set
			// per component, and each component gets its own clone of every level's precinct
			// sizes.
			header.Tiles[tile].Cursor=progression;
			header.Tiles[tile].Limit=layers;
			header.Tiles[tile].Head=multipleComponent;
			for (int component=0;component<header.ComponentCount;component++)
			{
				Node2 node=header.Tiles[tile].Nodes[component];
				node.Weight=style;
				node.Score=levels;
				node.Priority=blockWidth;
				node.Timeout=blockHeight;
				node.Retries=blockStyle;
				node.Generation=filter;
				node.Links=new Link2[levels+1];
				for (int level=0;level<levels+1;level++)
					node.Links[level]=(Link2)resolutions[level].Clone();
			}
		}
		return true;
	}

	/// <summary>
	/// Read the precinct sizes of every resolution level
	/// </summary>
	private Link2[] readPrecincts(Stream stream,int style,int levels)
	{
		Link2[] resolutions=new Link2[levels+1];
		for (int index=0;index<resolutions.Length;index++)
			resolutions[index]=new Link2();
		for (int index=0;index<resolutions.Length;index++)
		{
			// With bit 0 of the style set, one byte per level gives the precinct width and height
			// exponents in its low and high four bits; otherwise both are 15.
			if ((style&1)!=0)
			{
				int value=0;
				StreamHelpers.TryReadByte(stream,ref value);
				resolutions[index].PrecinctWidth=value&15;
				resolutions[index].PrecinctHeight=value>>4&15;
			}
			else
				resolutions[index].PrecinctWidth=resolutions[index].PrecinctHeight=15;
		}
		return resolutions;
	}

	/// <summary>
	/// Read the coding style component segment
	/// </summary>
	private bool readCoc(Stream stream)
	{
		int componentIndex=0,style=0,levels=0,blockWidth=0,blockHeight=0,blockStyle=0,filter=0;
		// With more than 256 components the component index takes two bytes, otherwise one.
		if (header.ComponentCount>256)
		{
			if (!StreamHelpers.TryReadUInt16(stream,ref componentIndex))
				return false;
		}
		else
		{
			if (!StreamHelpers.TryReadByte(stream,ref componentIndex))
				return false;
		}
		if (componentIndex>=header.ComponentCount)
			return false;
		if (!(StreamHelpers.TryReadByte(stream,ref style)&&StreamHelpers.TryReadByte(stream,ref levels)
			&&StreamHelpers.TryReadByte(stream,ref blockWidth)&&StreamHelpers.TryReadByte(stream,ref blockHeight)
			&&StreamHelpers.TryReadByte(stream,ref blockStyle))||!StreamHelpers.TryReadByte(stream,ref filter))
			return false;
		blockWidth+=2;
		blockHeight+=2;
		// Only bit 0 of the COC style is taken; the other bits keep the value COD stored for this
		// component.
		style=(header.Tiles[0].Nodes[componentIndex].Weight&-2)|(style&1);
		Link2[] resolutions=readPrecincts(stream,style,levels);
		for (int tile=0;tile<header.TilesAcross*header.TilesDown;tile++)
		{
			Node2 node=header.Tiles[tile].Nodes[componentIndex];
			node.Weight=style;
			node.Score=levels;
			node.Priority=blockWidth;
			node.Timeout=blockHeight;
			node.Retries=blockStyle;
			node.Generation=filter;
			node.Links=new Link2[levels+1];
			for (int level=0;level<levels+1;level++)
				node.Links[level]=(Link2)resolutions[level].Clone();
		}
		return true;
	}

	/// <summary>
	/// Read the quantization default segment
	/// </summary>
	private bool readQcd(Stream stream,int length)
	{
		int style=0;
		// length counts its own two bytes and the style byte, leaving length-3 bytes of step
		// values.
		StreamHelpers.TryReadByte(stream,ref style);
		int[] steps;
		switch (style&31)
		{
			case 0:
				// Style 0 has one byte per band.
				steps=new int[length-3];
				for (int index=0;index<steps.Length;index++)
					StreamHelpers.TryReadByte(stream,ref steps[index]);
				break;
			case 1:
				// Style 1 has a single 16-bit value for all bands.
				steps=new int[1];
				StreamHelpers.TryReadUInt16(stream,ref steps[0]);
				break;
			case 2:
				// Style 2 has one 16-bit value per band.
				steps=new int[(length-3)/2];
				for (int index=0;index<steps.Length;index++)
					StreamHelpers.TryReadUInt16(stream,ref steps[index]);
				break;
			default:
				return false;
		}
		for (int tile=0;tile<header.TilesAcross*header.TilesDown;tile++)
		{
			for (int component=0;component<header.ComponentCount;component++)
			{
				// Every component of every tile is given the same steps array instance.
				header.Tiles[tile].Nodes[component].Masks=steps;
				header.Tiles[tile].Nodes[component].Size=style;
			}
		}
		return true;
	}

	/// <summary>
	/// Read the quantization component segment
	/// </summary>
	private bool readQcc(Stream stream,int length)
	{
		int componentIndex=0,style=0;
		if (header.ComponentCount>256)
		{
			if (!StreamHelpers.TryReadUInt16(stream,ref componentIndex))
				return false;
		}
		else
		{
			if (!StreamHelpers.TryReadByte(stream,ref componentIndex))
				return false;
		}
		if (componentIndex>=header.ComponentCount)
			return false;
		StreamHelpers.TryReadByte(stream,ref style);
		int[] steps;
		switch (style&31)
		{
			case 0:
				// Subtracts the length field, the one- or two-byte component index and the style
				// byte.
				steps=new int[length-(header.ComponentCount>256 ? 5 : 4)];
				for (int index=0;index<steps.Length;index++)
					StreamHelpers.TryReadByte(stream,ref steps[index]);
				break;
			case 1:
				steps=new int[1];
				StreamHelpers.TryReadUInt16(stream,ref steps[0]);
				break;
			case 2:
				steps=new int[(length-(header.ComponentCount>256 ? 5 : 4))/2];
				for (int index=0;index<steps.Length;index++)
					StreamHelpers.TryReadUInt16(stream,ref steps[index]);
				break;
			default:
				return false;
		}
		for (int tile=0;tile<header.TilesAcross*header.TilesDown;tile++)
		{
			header.Tiles[tile].Nodes[componentIndex].Masks=steps;
			header.Tiles[tile].Nodes[componentIndex].Size=style;
		}
		return true;
	}

	/// <summary>
	/// Read a marker and the length of its segment
	/// </summary>
	private bool readMarker(Stream stream,ref int marker,ref int length)
	{
		if (!StreamHelpers.TryReadUInt16(stream,ref marker))
			return false;
		// Markers in 0xFF30 to 0xFF3F and the delimiting markers have no length field, so length
		// is set to 0.
		if ((marker>=0xFF30&&marker<=0xFF3F)||marker==SOC||marker==EPH||marker==SOD||marker==EOC)
		{
			length=0;
			return true;
		}
		return StreamHelpers.TryReadUInt16(stream,ref length);
	}
}
