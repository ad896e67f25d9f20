/*
 * Decodes a JPEG 2000 file from a stream into one byte per component per pixel, doing all the work
 * inside the constructor and exposing the bytes through Output. The constructor first checks the
 * two leading boxes, then walks the remaining boxes until the codestream, whose marker segments
 * fill the shared header with tiles, per-component coding styles and quantization values. Packets
 * in each tile-part are decoded in the tile's progression order, and each included code block's
 * passes leave sign and magnitude bits in its coefficient states. DecodeTiles then dequantizes
 * these into each component's sample buffer, runs the inverse wavelet in place, applies the
 * inverse colour transform and the level shift, and BuildOutput interleaves the components.
 * ReadImageSize has to run before the coding-style and quantization segments, because they write
 * into the tile arrays it causes to be allocated.
 */
using System;

internal class Jpeg2000Decoder
{
	/// <summary>
	/// Holds the image and tile geometry plus the tile array; every parsing and decoding step reads
	/// or writes its tiles and components.
	/// </summary>
	private CodestreamHeader header;

	private System.IO.MemoryStream output;

	/// <summary>
	/// Filled once by BuildOutput; after the writes its position is at the end, so readers must
	/// rewind it or use ToArray.
	/// </summary>
	internal System.IO.MemoryStream Output
	{
		get
		{
			return this.output;
		}
	}

	public Jpeg2000Decoder(System.IO.Stream stream)
	{
		// The stages must run in this order: each one depends on state left by the one before, and
		// any failure ends construction with InvalidDataException.
		if (!this.ReadSignature(stream))
		{
			throw new System.IO.InvalidDataException();
		}
		// Created before ReadBoxes because the colour-specification box and the codestream
		// segments write straight into it.
		this.header = new CodestreamHeader();
		if (!this.ReadBoxes(stream))
		{
			throw new System.IO.InvalidDataException();
		}
		// Runs only after the whole codestream has been read, since every tile-part has to
		// contribute its code-block bits before any sample is reconstructed.
		if (!this.DecodeTiles())
		{
			throw new System.IO.InvalidDataException();
		}
		this.output = this.BuildOutput();
	}

	private System.IO.MemoryStream BuildOutput()
	{
		System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
		// Layout is row-major with all components of a pixel adjacent. With atph 10 and 3
		// components, pixel x 3, y 2, component 1 lands at (2*10+3)*3+1 = 70.
		byte[] pixels = new byte[this.header.atph * this.header.atpi * this.header.atpp];
		Tile[] tiles = this.header.atps;
		for (int i = 0; i < tiles.Length; i++)
		{
			Tile tile = tiles[i];
			for (int y = tile.atqz; y < tile.atra; y++)
			{
				for (int x = tile.atqx; x < tile.atqy; x++)
				{
					for (int l = 0; l < this.header.atpp; l++)
					{
						TileComponent component = tile.atqt[l];
						// Maps the image row to a row of the subsampled component and clamps it
						// into the component's extent. Example: y 5, atri 2, atru 1, atrv 4 gives
						// 5/2-1 = 1, which stays inside 0..2.
						int row = Math.Min(Math.Max(y / component.atri - component.atru, 0), component.atrv - component.atru - 1);
						int column = Math.Min(Math.Max(x / component.atrh - component.atrs, 0), component.atrt - component.atrs - 1);
						// The cast keeps only the low eight bits of the shifted and clamped
						// sample.
						pixels[(y * this.header.atph + x) * this.header.atpp + l] = (byte)component.atrw[row * (component.atrt - component.atrs) + column];
					}
				}
			}
		}
		memoryStream.Write(pixels, 0, pixels.Length);
		return memoryStream;
	}

	private bool ReadSignature(System.IO.Stream stream)
	{
		// Only the types of the first two boxes are checked; their contents are not examined here.
		MarkerReader box = new MarkerReader();
		box.akta(stream);
		if (box.Type != MarkerType.Signature)
		{
			return false;
		}
		box.akta(stream);
		if (box.Type != MarkerType.FileType)
		{
			return false;
		}
		return true;
	}

	private bool ReadBoxes(System.IO.Stream stream)
	{
		MarkerReader box = new MarkerReader();
		bool finished = false;
		// Stops at the first codestream box, or when akta reports that no further box was read.
		// Box types without a case fall through the switch.
		while (!finished && box.akta(stream))
		{
			switch (box.Type)
			{
			case MarkerType.ColourSpecification:
				if (!this.ReadColourSpecification(box))
				{
					return false;
				}
				break;
			case MarkerType.ImageHeader:
				if (!this.ReadImageHeader(box))
				{
					return false;
				}
				break;
			case MarkerType.ContiguousCodestream:
				// The codestream is parsed from the outer stream rather than from the box's own
				// reader, and no boxes after it are visited.
				if (!this.ReadCodestream(stream))
				{
					return false;
				}
				finished = true;
				break;
			case MarkerType.DisplayResolution:
				this.ReadResolutionBox(box);
				break;
			}
		}
		return true;
	}

	private void ReadResolutionBox(MarkerReader box)
	{
		int verticalNumerator = 0;
		int verticalDenominator = 0;
		int horizontalNumerator = 0;
		int horizontalDenominator = 0;
		int verticalExponent = 0;
		int horizontalExponent = 0;
		PrimitiveReader.alhm(box.atol, ref verticalNumerator);
		PrimitiveReader.alhm(box.atol, ref verticalDenominator);
		PrimitiveReader.alhm(box.atol, ref horizontalNumerator);
		PrimitiveReader.alhm(box.atol, ref horizontalDenominator);
		PrimitiveReader.alhl(box.atol, ref verticalExponent);
		PrimitiveReader.alhl(box.atol, ref horizontalExponent);
	}

	private bool DecodeTiles()
	{
		// Each tile is finished completely, from reconstruction through level shift, before the
		// next one is started.
		Tile[] tiles = this.header.atps;
		for (int i = 0; i < tiles.Length; i++)
		{
			Tile tile = tiles[i];
			TileComponent[] components = tile.atqt;
			for (int j = 0; j < components.Length; j++)
			{
				TileComponent component = components[j];
				this.ReconstructComponent(component);
			}
			// Must come after all three components are rebuilt and before ShiftAndClamp. In the
			// irreversible path the samples still carry 16 fractional bits, which ShiftAndClamp
			// removes afterwards.
			if (!this.ApplyInverseColourTransform(tile))
			{
				return false;
			}
			TileComponent[] components2 = tile.atqt;
			for (int j = 0; j < components2.Length; j++)
			{
				TileComponent component2 = components2[j];
				this.ShiftAndClamp(component2);
			}
		}
		return true;
	}

	private bool ApplyInverseColourTransform(Tile tile)
	{
		// When the tile's transform flag is not 1 the components are left untouched and the call
		// succeeds.
		if (tile.atqw != 1)
		{
			return true;
		}
		// The colour transform combines samples index by index, so it needs at least three
		// components with matching subsampling; otherwise decoding fails.
		if (this.header.atpp < 3 || tile.atqt[0].atrh != tile.atqt[1].atrh || tile.atqt[0].atri != tile.atqt[1].atri || tile.atqt[2].atrh != tile.atqt[1].atrh || tile.atqt[2].atri != tile.atqt[1].atri)
		{
			return false;
		}
		// An atro of 0 selects the floating-point inverse; any other value selects the integer
		// one.
		if (tile.atqt[0].atro == 0)
		{
			int index = 0;
			for (int i = 0; i < tile.atqt[0].atrv - tile.atqt[0].atru; i++)
			{
				for (int j = 0; j < tile.atqt[0].atrt - tile.atqt[0].atrs; j++)
				{
					int luma = tile.atqt[0].atrw[index];
					int blue = tile.atqt[1].atrw[index];
					int red = tile.atqt[2].atrw[index];
					// The originals are kept in locals, so overwriting component 0 first does not
					// affect the other two results. The 0.5 rounds before truncation.
					tile.atqt[0].atrw[index] = (int)((double)luma + 1.402 * (double)red + 0.5);
					tile.atqt[1].atrw[index] = (int)((double)luma - 0.34413 * (double)blue - 0.71414 * (double)red + 0.5);
					tile.atqt[2].atrw[index] = (int)((double)luma + 1.772 * (double)blue + 0.5);
					index++;
				}
			}
		}
		else
		{
			int index = 0;
			for (int k = 0; k < tile.atqt[0].atrv - tile.atqt[0].atru; k++)
			{
				for (int l = 0; l < tile.atqt[0].atrt - tile.atqt[0].atrs; l++)
				{
					int luma = tile.atqt[0].atrw[index];
					int blue = tile.atqt[1].atrw[index];
					int red = tile.atqt[2].atrw[index];
					int green;
					// Addition binds tighter than the shift, so this is luma minus
					// ((red+blue)>>2). Example: luma 100, blue 10, red -6 gives green 99,
					// component 2 = 109 and component 0 = 93.
					tile.atqt[1].atrw[index] = (green = luma - (red + blue >> 2));
					tile.atqt[2].atrw[index] = blue + green;
					tile.atqt[0].atrw[index] = red + green;
					index++;
				}
			}
		}
		return true;
	}

	private void ShiftAndClamp(TileComponent component)
	{
		// atry is the signed flag taken from bit 7 of the depth byte in ReadComponentSizes.
		if (component.atry)
		{
			// The shift applies to atrg-1. For depth 8 the range is -128..127.
			int minimum = -(1 << component.atrg - 1);
			int maximum = -minimum - 1;
			int index = 0;
			for (int i = 0; i < component.atrv - component.atru; i++)
			{
				for (int j = 0; j < component.atrt - component.atrs; j++)
				{
					int value = component.atrw[index];
					// Irreversible samples hold 16 fractional bits; the arithmetic shift drops
					// them and rounds towards negative infinity.
					if (component.atro == 0)
					{
						value >>= 16;
					}
					value = Math.Max(value, minimum);
					value = Math.Min(value, maximum);
					component.atrw[index++] = value;
				}
			}
		}
		else
		{
			// For depth 8 the offset is 128 and the maximum 255, so a sample of -5 becomes 123.
			int maximum = (1 << component.atrg) - 1;
			int offset = 1 << component.atrg - 1;
			int index = 0;
			for (int k = 0; k < component.atrv - component.atru; k++)
			{
				for (int l = 0; l < component.atrt - component.atrs; l++)
				{
					int value = component.atrw[index];
					if (component.atro == 0)
					{
						value >>= 16;
					}
					value += offset;
					value = Math.Max(value, 0);
					value = Math.Min(value, maximum);
					component.atrw[index++] = value;
				}
			}
		}
	}

	private void ReconstructComponent(TileComponent component)
	{
		// Only the single low-pass band of resolution 0 is dequantized here; the high-pass bands
		// of each later level are written by StoreHighBands during the wavelet.
		Resolution resolution = component.atrr[0];
		ResolutionPrecincts precincts = resolution.atqi;
		PrecinctBand band = precincts.atpx[0];
		// The quantization style is in the low five bits and the guard-bit count in bits 5 to 7. A
		// style byte of 66 gives style 2 with 2 guard bits.
		int style = component.atrq & 31;
		int guardBits = component.atrq >> 5 & 7;
		int shift;
		double step = 0.0;
		if (style == 0)
		{
			// With no step size, shift is built from the exponent in bits 3 to 7 of the first
			// quantization entry.
			int exponent = component.atrp[0] >> 3 & 31;
			shift = guardBits + exponent - 1;
		}
		else
		{
			shift = guardBits - 1 + component.atrg;
			// The mantissa sits in the low 11 bits. A mantissa of 1024 gives a step of 3072/2048 =
			// 1.5.
			step = (double)(2048 + (component.atrp[0] & 2047)) / 2048.0;
		}
		if (component.atro == 0)
		{
			// The irreversible path carries 16 extra fractional bits through the wavelet for
			// precision.
			shift += 16;
		}
		this.StoreLowBand(component, band, band.atqs, shift, style, step);
		this.ApplyInverseWavelet(component);
	}

	private void StoreLowBand(TileComponent component, PrecinctBand band, CodeBlock[] blocks, int shift, int style, double step)
	{
		int blockIndex = 0;
		// Coefficient arrays are allocated at full code-block width, so rows inside a block are
		// always this far apart, even for blocks clipped at a band edge.
		int stride = (int)Math.Pow(2.0, (double)component.atrl);
		for (int row = 0; row < band.atqo; row++)
		{
			for (int column = 0; column < band.atqn; column++)
			{
				int offset = 0;
				for (int y = blocks[blockIndex].atoq; y < blocks[blockIndex].ator; y++, offset += stride)
				{
					// The band's samples are packed at the top-left of atrw with the component's
					// full row width as stride, which ReconstructLevel later spreads out.
					int target = (y - band.atql) * (component.atrt - component.atrs) + (blocks[blockIndex].atoo - band.atqj);
					int source = offset;
					for (int x = blocks[blockIndex].atoo; x < blocks[blockIndex].atop; x++, source++)
					{
						int value = blocks[blockIndex].atow[source].akvw;
						if (value != 0)
						{
							// The magnitude holds akvv decoded bits below atov skipped zero
							// bit-planes; exponent says how far it still is from the quantizer's
							// bit position. Example: value 5, shift 10, atov 2, akvv 3 gives
							// exponent 5.
							int exponent = shift - (blocks[blockIndex].atov + blocks[blockIndex].atow[source].akvv);
							if (exponent > 0)
							{
								// Shifts into place and adds half of the lowest undecoded bit,
								// reconstructing at the middle of the interval. In the example
								// above, (5<<5)+16 = 176.
								value = (value << exponent) + (1 << exponent - 1);
							}
							else
							{
								value >>= -exponent;
							}
							if (style == 0)
							{
								if (component.atro == 0)
								{
									// Clears the fractional part, leaving a whole number in 16.16
									// form.
									value &= -65536;
								}
							}
							else
							{
								value = (int)((double)value * step);
							}
							// Bit 128 of the state flags stores a negative sign. Zero coefficients
							// skip all of this and are written as 0.
							if ((blocks[blockIndex].atow[source].akvu & 128) != 0)
							{
								value = -value;
							}
						}
						component.atrw[target++] = value;
					}
				}
				blockIndex++;
			}
		}
	}

	private void ApplyInverseWavelet(TileComponent component)
	{
		// Levels are undone from coarsest to finest, and each pass doubles the reconstructed
		// region in place inside atrw.
		for (int level = 1; level <= component.atrk; level++)
		{
			Resolution resolution = component.atrr[level];
			bool last = level == component.atrk;
			int x0;
			int x1;
			int y0;
			int y1;
			// The final level rebuilds the whole tile-component; earlier levels rebuild only the
			// area that the next resolution's coordinates describe.
			if (last)
			{
				x0 = component.atrs;
				x1 = component.atrt;
				y0 = component.atru;
				y1 = component.atrv;
			}
			else
			{
				x0 = component.atrr[level + 1].atqa;
				x1 = component.atrr[level + 1].atqb;
				y0 = component.atrr[level + 1].atqc;
				y1 = component.atrr[level + 1].atqd;
			}
			this.ReconstructLevel(component, level, resolution, x0, y0, x1, y1);
		}
	}

	private void ReconstructLevel(TileComponent component, int level, Resolution resolution, int x0, int y0, int x1, int y1)
	{
		// Moves the packed low-pass samples to even positions. Walking backwards from the
		// bottom-right corner stops writes from landing on packed samples that have not been read
		// yet.
		for (int i = resolution.atqd - 1; i >= resolution.atqc; i--)
		{
			for (int j = resolution.atqb - 1; j >= resolution.atqa; j--)
			{
				int[] samples = component.atrw;
				int target = (2 * i - y0) * (component.atrt - component.atrs) + (2 * j - x0);
				int value = component.atrw[(i - resolution.atqc) * (component.atrt - component.atrs) + (j - resolution.atqa)];
				samples[target] = value;
			}
		}
		// High-pass samples fill the odd positions left between the spread low-pass samples, so
		// this must run after the spreading loop and before any lifting.
		this.StoreHighBands(component, resolution, level, x0, y0, x1, y1);
		int offset = 0;
		// Filters each row horizontally first (stride 1), then each column vertically (stride of
		// one row). Both passes work in place on atrw.
		for (int l = 0; l < y1 - y0; l++)
		{
			this.Lift(component, offset, 1, x0, x1);
			offset += component.atrt - component.atrs;
		}
		offset = 0;
		for (int m = 0; m < x1 - x0; m++)
		{
			this.Lift(component, offset, component.atrt - component.atrs, y0, y1);
			offset++;
		}
	}

	private void Lift(TileComponent component, int start, int step, int begin, int end)
	{
		// A signal one sample long is not filtered: a sample at an odd coordinate is halved and an
		// even one is kept.
		if (end - begin == 1)
		{
			if ((begin & 1) != 0)
			{
				component.atrw[start] >>= 1;
			}
			return;
		}
		// Puts the first sample at index 3 or 4, so odd buffer slots hold even-coordinate
		// (low-pass) samples and even slots hold odd-coordinate ones. Three or four slots are left
		// free for left extension.
		int first = 3 + (begin & 1);
		int last = first + end - begin;
		for (int i = 0; i < end - begin; i++)
		{
			component.atrx[first + i] = component.atrw[start + i * step];
		}
		// Starts the right symmetric extension by mirroring about the last sample. Example: length
		// 5 from begin 0 puts samples at 3..7, last is 8 and copies slot 6.
		component.atrx[last] = component.atrx[last - 2];
		// Right extension must run first, because for very short signals ExtendLeft copies from
		// slots that ExtendRight has just filled.
		this.ExtendRight(component, begin, end, first, last);
		this.ExtendLeft(component, first);
		if (component.atro != 0)
		{
			for (int j = 3; j <= last; j += 2)
			{
				// Integer lifting: odd slots (even coordinates) are updated first from their
				// neighbours, then even slots use the updated values. The +2 rounds the division
				// by four.
				component.atrx[j] -= component.atrx[j - 1] + component.atrx[j + 1] + 2 >> 2;
			}
			for (int k = 4; k <= last; k += 2)
			{
				component.atrx[k] += component.atrx[k - 1] + component.atrx[k + 1] >> 1;
			}
		}
		else
		{
			// Scales the odd and even slots by two factors from ContextTables, then applies four
			// lifting steps. Each step covers a narrower range because its neighbours were only
			// updated within the previous step's range.
			for (int l = 1; l <= last + 2; l += 2)
			{
				component.atrx[l] = (int)(ContextTables.aktl * component.atrx[l]);
			}
			for (int m = 0; m <= last + 3; m += 2)
			{
				component.atrx[m] = (int)(ContextTables.aktm * component.atrx[m]);
			}
			for (int n = 1; n <= last + 2; n += 2)
			{
				component.atrx[n] = (int)(component.atrx[n] - ContextTables.aktk * (component.atrx[n - 1] + component.atrx[n + 1]));
			}
			for (int p = 2; p <= last + 1; p += 2)
			{
				component.atrx[p] = (int)(component.atrx[p] - ContextTables.aktj * (component.atrx[p - 1] + component.atrx[p + 1]));
			}
			for (int q = 3; q <= last; q += 2)
			{
				component.atrx[q] = (int)(component.atrx[q] - ContextTables.akti * (component.atrx[q - 1] + component.atrx[q + 1]));
			}
			for (int r = 4; r <= last - 1; r += 2)
			{
				component.atrx[r] = (int)(component.atrx[r] - ContextTables.akth * (component.atrx[r - 1] + component.atrx[r + 1]));
			}
		}
		// Only the real samples are copied back; the extension slots are scratch.
		for (int s = 0; s < end - begin; s++)
		{
			component.atrw[start + s * step] = component.atrx[first + s];
		}
	}

	private void ExtendRight(TileComponent component, int begin, int end, int first, int last)
	{
		// With two samples the extension alternates the pair. With first 3, samples a and b, slots
		// 5 to 8 become a, b, a, b.
		if (end - begin == 2)
		{
			component.atrx[last + 1] = component.atrx[first + 1];
			component.atrx[last + 2] = component.atrx[first];
			component.atrx[last + 3] = component.atrx[first + 1];
			return;
		}
		// Longer signals keep mirroring about the last sample. Lengths 3 and 4 run out of distinct
		// samples and reuse ones from the start of the signal.
		component.atrx[last + 1] = component.atrx[last - 3];
		if (end - begin == 3)
		{
			component.atrx[last + 2] = component.atrx[first + 1];
			component.atrx[last + 3] = component.atrx[first + 2];
			return;
		}
		component.atrx[last + 2] = component.atrx[last - 4];
		component.atrx[last + 3] = ((end - begin == 4) ? component.atrx[first + 1] : component.atrx[last - 5]);
	}

	private void ExtendLeft(TileComponent component, int first)
	{
		// Mirrors about the first sample without repeating it, so slot first-1 copies first+1.
		component.atrx[first - 1] = component.atrx[first + 1];
		component.atrx[first - 2] = component.atrx[first + 2];
		component.atrx[first - 3] = component.atrx[first + 3];
		// When the signal starts at slot 4 there is one more free slot on the left, which is
		// filled as well so the irreversible steps can read slot 0.
		if (first == 4)
		{
			component.atrx[0] = component.atrx[first + 4];
		}
	}

	private void StoreHighBands(TileComponent component, Resolution resolution, int level, int x0, int y0, int x1, int y1)
	{
		int style = component.atrq & 31;
		int guardBits = component.atrq >> 5 & 7;
		ResolutionPrecincts precincts = resolution.atqi;
		// k selects the three high-pass bands of this level, in the same order that InitBands lays
		// them out.
		for (int k = 0; k < 3; k++)
		{
			int shift;
			double step;
			if (style == 0)
			{
				// Non-scalar quantization keeps one entry per band after the low-pass one. Level 1
				// uses entries 1 to 3 and level 2 uses entries 4 to 6.
				int exponent = component.atrp[3 * level - 2 + k] >> 3 & 31;
				shift = guardBits + exponent - 1;
				step = 0.0;
			}
			else
			{
				// High bands use one more bit than the low band, and band 2 one more again.
				shift = guardBits + component.atrg;
				if (k == 2)
				{
					shift++;
				}
				// Style 1 keeps a single entry that every band reuses; other scalar styles read
				// the band's own entry.
				int parameter = component.atrp[(style == 1) ? 0 : (3 * level - 2 + k)];
				step = (double)(2048 + (parameter & 2047)) / 2048.0;
			}
			if (component.atro == 0)
			{
				shift += 16;
			}
			this.StoreHighBand(component, precincts, k, shift, style, step, x0, y0, x1, y1);
		}
	}

	private void StoreHighBand(TileComponent component, ResolutionPrecincts precincts, int bandIndex, int shift, int style, double step, int x0, int y0, int x1, int y1)
	{
		// Band 0 fills odd columns of even rows, band 1 even columns of odd rows, and band 2 odd
		// columns of odd rows.
		int xOffset = ((bandIndex & 1) != 0) ? 0 : 1;
		int yOffset = (bandIndex > 0) ? 1 : 0;
		PrecinctBand band = precincts.atpx[bandIndex];
		CodeBlock[] blocks = band.atqs;
		int blockIndex = 0;
		int stride = (int)Math.Pow(2.0, (double)component.atrl);
		for (int row = 0; row < band.atqo; row++)
		{
			for (int column = 0; column < band.atqn; column++)
			{
				int offset = 0;
				for (int y = blocks[blockIndex].atoq; y < blocks[blockIndex].ator; y++, offset += stride)
				{
					// Band coordinates are doubled and offset, then made relative to the output
					// region. Example: block start column 3, band 0, x0 5 gives column 2*3+1-5 =
					// 2.
					int target = (2 * y + yOffset - y0) * (component.atrt - component.atrs) + (2 * blocks[blockIndex].atoo + xOffset - x0);
					int source = offset;
					for (int x = blocks[blockIndex].atoo; x < blocks[blockIndex].atop; x++, source++)
					{
						int value = blocks[blockIndex].atow[source].akvw;
						if (value != 0)
						{
							int exponent = shift - (blocks[blockIndex].atov + blocks[blockIndex].atow[source].akvv);
							if (exponent > 0)
							{
								value = (value << exponent) + (1 << exponent - 1);
							}
							else
							{
								value >>= -exponent;
							}
							if (style == 0)
							{
								if (component.atro == 0)
								{
									value &= -65536;
								}
							}
							else
							{
								value = (int)((double)value * step);
							}
							if ((blocks[blockIndex].atow[source].akvu & 128) != 0)
							{
								value = -value;
							}
						}
						component.atrw[target] = value;
						// Neighbouring samples of one band lie two columns apart in the
						// interleaved output.
						target += 2;
					}
				}
				blockIndex++;
			}
		}
	}

	private bool ReadImageHeader(MarkerReader box)
	{
		int height = 0;
		int width = 0;
		int components = 0;
		int bitsPerComponent = 0;
		int compression = 0;
		int unknownColourSpace = 0;
		int intellectualProperty = 0;
		PrimitiveReader.alhn(box.atol, ref height);
		PrimitiveReader.alhn(box.atol, ref width);
		PrimitiveReader.alhm(box.atol, ref components);
		PrimitiveReader.alhl(box.atol, ref bitsPerComponent);
		PrimitiveReader.alhl(box.atol, ref compression);
		PrimitiveReader.alhl(box.atol, ref unknownColourSpace);
		PrimitiveReader.alhl(box.atol, ref intellectualProperty);
		return true;
	}

	private bool ReadColourSpecification(MarkerReader box)
	{
		int method = 0;
		int precedence = 0;
		int approximation = 0;
		// Fails only if one of the three leading fields cannot be read.
		if (!PrimitiveReader.alhl(box.atol, ref method) || !PrimitiveReader.alhl(box.atol, ref precedence) || !PrimitiveReader.alhl(box.atol, ref approximation))
		{
			return false;
		}
		this.header.atpg.atpc = method;
		this.header.atpg.atpd = precedence;
		// Only method 1 carries more fields to read; any other method is accepted with nothing
		// further parsed.
		switch (this.header.atpg.atpc)
		{
		case 1:
			if (!this.ReadEnumeratedColourSpace(box))
			{
				return false;
			}
			break;
		}
		return true;
	}

	private bool ReadEnumeratedColourSpace(MarkerReader box)
	{
		int value = 0;
		if (!PrimitiveReader.alhn(box.atol, ref value))
		{
			return false;
		}
		// The enumerated value is stored before it is checked, so an unknown value still leaves it
		// in the header even though the call fails.
		this.header.atpg.atpe.Type = (MarkerKind)value;
		switch (this.header.atpg.atpe.Type)
		{
		case MarkerKind.Bilevel:
		case MarkerKind.YCbCr1:
		case MarkerKind.YCbCr2:
		case MarkerKind.YCbCr3:
		case MarkerKind.PhotoYcc:
		case MarkerKind.Cmy:
		case MarkerKind.Cmyk:
		case MarkerKind.Ycck:
		case MarkerKind.Srgb:
		case MarkerKind.Greyscale:
		case MarkerKind.Sycc:
		case MarkerKind.ESrgb:
		case MarkerKind.RommRgb:
		case MarkerKind.YPbPr112560:
		case MarkerKind.YPbPr125050:
		case MarkerKind.ESycc:
			return true;
		case MarkerKind.CieLab:
			// A CIE Lab box whose aton is 35 carries its own seven parameters; an aton of 7 takes
			// the fixed defaults below, and any other size fails.
			if (box.aton == 35)
			{
				if (!PrimitiveReader.alhn(box.atol, ref this.header.atpg.atpe.atpf.akwk) || !PrimitiveReader.alhn(box.atol, ref this.header.atpg.atpe.atpf.akwl) || !PrimitiveReader.alhn(box.atol, ref this.header.atpg.atpe.atpf.akwm) || !PrimitiveReader.alhn(box.atol, ref this.header.atpg.atpe.atpf.akwn) || !PrimitiveReader.alhn(box.atol, ref this.header.atpg.atpe.atpf.akwo) || !PrimitiveReader.alhn(box.atol, ref this.header.atpg.atpe.atpf.akwp))
				{
					return false;
				}
				if (!PrimitiveReader.alhn(box.atol, ref this.header.atpg.atpe.atpf.akwq))
				{
					return false;
				}
				return true;
			}
			if (box.aton != 7)
			{
				return false;
			}
			this.header.atpg.atpe.atpf.akwk = 100;
			this.header.atpg.atpe.atpf.akwl = 0;
			this.header.atpg.atpe.atpf.akwm = 255;
			this.header.atpg.atpe.atpf.akwn = 128;
			this.header.atpg.atpe.atpf.akwo = 255;
			this.header.atpg.atpe.atpf.akwp = 96;
			this.header.atpg.atpe.atpf.akwq = 4470064;
			return true;
		default:
			return false;
		}
	}

	private bool ReadCodestream(System.IO.Stream stream)
	{
		int marker = 0;
		int length = 0;
		bool tileStart = false;
		bool imageSize = false;
		bool codingStyle = false;
		bool quantization = false;
		// Reads main-header segments until the first marker that starts a tile-part, noting which
		// of the three segments handled by ReadImageSize, ReadCodingStyle and ReadQuantization
		// appeared.
		do
		{
			if (!this.ReadMarker(stream, ref marker, ref length))
			{
				return false;
			}
			switch (marker)
			{
			case 65424:
				tileStart = true;
				break;
			case 65361:
				imageSize = true;
				break;
			case 65362:
				codingStyle = true;
				break;
			case 65372:
				quantization = true;
				break;
			}
			// For the tile-part marker ProcessMarker does nothing, so after the loop the stream
			// sits at that segment's fields for ReadTilePart.
			if (!this.ProcessMarker(stream, marker, length))
			{
				return false;
			}
		}
		while (!tileStart);
		// Tile geometry, coding style and quantization are all needed before any packet can be
		// decoded, so missing any of them fails.
		if (!codingStyle || !quantization || !imageSize)
		{
			return false;
		}
		// Each tile-part is read in full. A marker that is neither another tile-part nor 65497
		// ends decoding with failure.
		do
		{
			if (!this.ReadTilePart(stream))
			{
				return false;
			}
			if (!this.ReadMarker(stream, ref marker, ref length))
			{
				return false;
			}
		}
		while (marker == 65424);
		if (marker != 65497)
		{
			return false;
		}
		return true;
	}

	private bool ReadTilePart(System.IO.Stream stream)
	{
		int tileIndex = 0;
		int partIndex = 0;
		int partCount = 0;
		int length = 0;
		int marker = 0;
		int markerLength = 0;
		bool dataStart = false;
		// ReadMarker has already consumed the marker code and its length field. length here is the
		// tile-part byte count that the rest of this method consumes.
		if (!PrimitiveReader.alhm(stream, ref tileIndex) || !PrimitiveReader.alhn(stream, ref length) || !PrimitiveReader.alhl(stream, ref partIndex) || !PrimitiveReader.alhl(stream, ref partCount))
		{
			return false;
		}
		// The index must fall inside the tile grid (atpq columns by atpr rows).
		if (tileIndex < 0 || tileIndex >= this.header.atpq * this.header.atpr)
		{
			return false;
		}
		// Removes the twelve bytes of the start segment already read, leaving the count of bytes
		// that follow.
		length -= 12;
		do
		{
			if (!this.ReadMarker(stream, ref marker, ref markerLength))
			{
				return false;
			}
			// Each header segment costs its length plus two marker bytes. The data-start marker
			// has no length field, so it costs just two.
			length -= markerLength + 2;
			if (marker == 65427)
			{
				dataStart = true;
			}
			if (!this.ProcessMarker(stream, marker, markerLength))
			{
				return false;
			}
		}
		while (!dataStart);
		// A tile's geometry and code-block state are built only on its first tile-part; later
		// parts keep adding passes to the same blocks.
		if (partIndex == 0)
		{
			this.InitTile(stream, tileIndex);
		}
		return this.DecodeTilePart(stream, tileIndex, length);
	}

	private bool DecodeTilePart(System.IO.Stream stream, int tileIndex, int remaining)
	{
		Tile tile = this.header.atps[tileIndex];
		while (remaining > 0)
		{
			// The current component and resolution come from the progression counters that
			// AdvanceProgression moves after each packet.
			TileComponent component = tile.atqt[tile.atrc];
			Resolution resolution = component.atrr[tile.atrd];
			ResolutionPrecincts precincts = resolution.atqi;
			// The remaining byte count goes to BitStream before the packet header bits are read,
			// and aksa afterwards gives the count left over.
			BitStream.akrz(remaining);
			if (!this.ReadPacket(stream, tile, precincts))
			{
				return false;
			}
			remaining = BitStream.aksa(stream);
			// Each included block's data length is subtracted from remaining, so the loop ends
			// once this tile-part's bytes are used up.
			this.DecodeCodeBlocks(stream, component, resolution, precincts, tile.atrd, ref remaining);
			this.AdvanceProgression(tile);
		}
		return true;
	}

	private void AdvanceProgression(Tile tile)
	{
		// Each order nests components (atpp), resolutions (atrb+1) and layers (atqv) differently,
		// with the innermost counter moving first. There is one precinct per resolution, so orders
		// 3 and 4 share the same nesting.
		switch (tile.atqu)
		{
		// Components move fastest, then resolutions, then layers. With 3 components and atrb 1:
		// (c0,r0), (c1,r0), (c2,r0), (c0,r1), and so on.
		case 0:
			tile.atrc++;
			if (tile.atrc == this.header.atpp)
			{
				tile.atrc = 0;
				tile.atrd++;
				if (tile.atrd == tile.atrb + 1)
				{
					tile.atrd = 0;
					tile.atrf++;
					if (tile.atrf == tile.atqv)
					{
						tile.atrf = 0;
					}
				}
			}
			break;
		// Components move fastest, then layers, then resolutions.
		case 1:
			tile.atrc++;
			if (tile.atrc == this.header.atpp)
			{
				tile.atrc = 0;
				tile.atrf++;
				if (tile.atrf == tile.atqv)
				{
					tile.atrf = 0;
					tile.atrd++;
					if (tile.atrd == tile.atrb + 1)
					{
						tile.atrd = 0;
					}
				}
			}
			break;
		// Layers move fastest, then components, then resolutions.
		case 2:
			tile.atrf++;
			if (tile.atrf == tile.atqv)
			{
				tile.atrf = 0;
				tile.atrc++;
				if (tile.atrc == this.header.atpp)
				{
					tile.atrc = 0;
					tile.atrd++;
					if (tile.atrd == tile.atrb + 1)
					{
						tile.atrd = 0;
					}
				}
			}
			break;
		// Layers move fastest, then resolutions, then components.
		case 3:
		case 4:
			tile.atrf++;
			if (tile.atrf == tile.atqv)
			{
				tile.atrf = 0;
				tile.atrd++;
				if (tile.atrd == tile.atrb + 1)
				{
					tile.atrd = 0;
					tile.atrc++;
					if (tile.atrc == this.header.atpp)
					{
						tile.atrc = 0;
					}
				}
			}
			break;
		}
	}

	private bool DecodeCodeBlocks(System.IO.Stream stream, TileComponent component, Resolution resolution, ResolutionPrecincts precincts, int level, ref int remaining)
	{
		// Resolution 0 has only its low-pass band; every other level has three high-pass bands.
		for (int i = 0; i < ((level == 0) ? 1 : 3); i++)
		{
			PrecinctBand band = precincts.atpx[i];
			for (int j = 0; j < band.atqo; j++)
			{
				for (int k = 0; k < band.atqn; k++)
				{
					// atox is the inclusion flag set while the packet header was read; blocks not
					// in this packet are skipped.
					if (band.atqs[j * band.atqn + k].atox > 0)
					{
						this.DecodeCodeBlock(stream, band.atqs[j * band.atqn + k], component, i, level);
						remaining -= band.atqs[j * band.atqn + k].atoz;
						// Marks the block as already included, so later packets signal its
						// inclusion with one bit instead of the tag tree.
						band.atqs[j * band.atqn + k].atos = true;
					}
				}
			}
		}
		return true;
	}

	private void DecodeCodeBlock(System.IO.Stream stream, CodeBlock block, TileComponent component, int bandIndex, int level)
	{
		this.StartArithmeticDecoder(stream, block);
		// Decodes as many passes as the packet header announced, carrying on from the pass where
		// the previous contribution stopped.
		for (int pass = 0; pass < block.atoy; pass++)
		{
			this.DecodePass(stream, block, block.atou, component, bandIndex, level);
		}
		block.atpa.akld();
	}

	private void StartArithmeticDecoder(System.IO.Stream stream, CodeBlock block)
	{
		// A block that already has a decoder keeps its contexts and gets only the new segment
		// length.
		if (block.atpa != null)
		{
			MqDecoder decoder = block.atpa;
			int length = block.atoz;
			decoder.aklc(length);
			return;
		}
		// On first inclusion a new decoder is started over this block's data, with 19 contexts.
		// Contexts 17 and 18 are the two that the cleanup pass's run mode uses.
		block.atpa = new MqDecoder();
		block.atpa.akla(stream, block.atoz);
		block.atpa.aklb();
		block.atpb = new ContextModel(19);
		block.atpb.aklr(0, 4, 0);
		block.atpb.aklr(17, 3, 0);
		block.atpb.aklr(18, 46, 0);
	}

	private bool DecodePass(System.IO.Stream stream, CodeBlock block, CodeBlockPass pass, TileComponent component, int bandIndex, int level)
	{
		switch (pass)
		{
		case CodeBlockPass.SignificancePropagation:
			this.SignificancePass(block, component, bandIndex, level);
			block.atou++;
			break;
		case CodeBlockPass.MagnitudeRefinement:
			this.RefinementPass(block, component, bandIndex, level);
			block.atou++;
			break;
		case CodeBlockPass.Cleanup:
			this.CleanupPass(block, component, bandIndex, level);
			// After cleanup the cycle starts again with significance propagation. New blocks start
			// at cleanup, so their first pass is a cleanup pass.
			block.atou = CodeBlockPass.SignificancePropagation;
			break;
		}
		return true;
	}

	private void SignificancePass(CodeBlock block, TileComponent component, int bandIndex, int level)
	{
		CoefficientState[] states = block.atow;
		// States are stored at full code-block width, so vertical neighbours are this many entries
		// apart.
		int stride = (int)Math.Pow(2.0, (double)component.atrl);
		int rowStart = 0;
		// Scans in stripes four rows high, column by column within a stripe, with rows clipped at
		// the block's bottom edge.
		for (int y = block.atoq; y < block.ator; y += 4)
		{
			int column = rowStart;
			for (int x = block.atoo; x < block.atop; x++, column++)
			{
				int index = column;
				for (int k = 0; k < 4 && y + k < block.ator; k++, index += stride)
				{
					// State flag bits: 1 significant, 2 coded in the current bit-plane, 4 not yet
					// refined since becoming significant, 128 negative.
					if ((states[index].akvu & 1) == 0)
					{
						int horizontal = 0;
						int vertical = 0;
						int diagonal = 0;
						// Sign sums start at 2 and move up for a positive significant neighbour
						// and down for a negative one, staying within 0..4 for the sign table.
						int horizontalSign = 2;
						int verticalSign = 2;
						if (x > block.atoo)
						{
							if ((states[index - 1].akvu & 1) != 0)
							{
								horizontal++;
								horizontalSign += (((states[index - 1].akvu & 128) != 0) ? -1 : 1);
							}
							if (y + k > block.atoq)
							{
								diagonal += (states[index - stride - 1].akvu & 1);
							}
							if (y + k < block.ator - 1)
							{
								diagonal += (states[index + stride - 1].akvu & 1);
							}
						}
						if (x < block.atop - 1)
						{
							if ((states[index + 1].akvu & 1) != 0)
							{
								horizontal++;
								horizontalSign += (((states[index + 1].akvu & 128) != 0) ? -1 : 1);
							}
							if (y + k > block.atoq)
							{
								diagonal += (states[index - stride + 1].akvu & 1);
							}
							if (y + k < block.ator - 1)
							{
								diagonal += (states[index + stride + 1].akvu & 1);
							}
						}
						if (y + k > block.atoq && (states[index - stride].akvu & 1) != 0)
						{
							vertical++;
							verticalSign += (((states[index - stride].akvu & 128) != 0) ? -1 : 1);
						}
						if (y + k < block.ator - 1 && (states[index + stride].akvu & 1) != 0)
						{
							vertical++;
							verticalSign += (((states[index + stride].akvu & 128) != 0) ? -1 : 1);
						}
						// Resolution 0 uses the table column at index 1 in place of its own band
						// index.
						int context = ContextTables.aktf[horizontal, vertical, diagonal, (level == 0) ? 1 : bandIndex];
						// Context 0 means no significant neighbour. Such a coefficient is left for
						// the cleanup pass and its coded flag stays clear.
						if (context != 0)
						{
							if (block.atpa.akle((uint)context, block.atpb) != 0)
							{
								// Becomes significant with a leading 1 bit, and the sign is
								// decoded with a context and an XOR bit chosen by the neighbours'
								// signs.
								states[index].akvu |= 5;
								states[index].akvw = (states[index].akvw << 1 | 1);
								context = ContextTables.aktg[horizontalSign, verticalSign, 0];
								int flip = ContextTables.aktg[horizontalSign, verticalSign, 1];
								if ((block.atpa.akle((uint)context, block.atpb) ^ flip) != 0)
								{
									states[index].akvu |= 128;
								}
							}
							// A 0 decision adds a plane to akvv but nothing to akvw; leading zero
							// bits need no storage, because the plane count feeds the
							// dequantization shift.
							states[index].akvv++;
							states[index].akvu |= 2;
						}
					}
				}
			}
			rowStart += 4 << component.atrl;
		}
	}

	private void RefinementPass(CodeBlock block, TileComponent component, int bandIndex, int level)
	{
		CoefficientState[] states = block.atow;
		int stride = (int)Math.Pow(2.0, (double)component.atrl);
		int rowStart = 0;
		for (int y = block.atoq; y < block.ator; y += 4)
		{
			int column = rowStart;
			for (int x = block.atoo; x < block.atop; x++, column++)
			{
				int index = column;
				for (int k = 0; k < 4 && y + k < block.ator; k++, index += stride)
				{
					// Refines only coefficients that were significant before this bit-plane and
					// have not yet been coded in it.
					if ((states[index].akvu & 1) != 0 && (states[index].akvu & 2) == 0)
					{
						int context;
						if ((states[index].akvu & 4) != 0)
						{
							int neighbours = 0;
							if (x > block.atoo)
							{
								neighbours += (states[index - 1].akvu & 1);
								if (y + k > block.atoq)
								{
									neighbours += (states[index - stride - 1].akvu & 1);
								}
								if (y + k < block.ator - 1)
								{
									neighbours += (states[index + stride - 1].akvu & 1);
								}
							}
							if (x < block.atop - 1)
							{
								neighbours += (states[index + 1].akvu & 1);
								if (y + k > block.atoq)
								{
									neighbours += (states[index - stride + 1].akvu & 1);
								}
								if (y + k < block.ator - 1)
								{
									neighbours += (states[index + stride + 1].akvu & 1);
								}
							}
							if (y + k > block.atoq)
							{
								neighbours += (states[index - stride].akvu & 1);
							}
							if (y + k < block.ator - 1)
							{
								neighbours += (states[index + stride].akvu & 1);
							}
							// The first refinement uses context 15 or 14, depending on whether any
							// of the eight neighbours is significant; later refinements use
							// context 16.
							context = ((neighbours != 0) ? 15 : 14);
						}
						else
						{
							context = 16;
						}
						states[index].akvw = (states[index].akvw << 1 | block.atpa.akle((uint)context, block.atpb));
						states[index].akvv++;
						states[index].akvu |= 2;
						// Clearing bit 4 moves this coefficient to context 16 for every later
						// refinement.
						states[index].akvu &= -5;
					}
				}
			}
			rowStart += 4 << component.atrl;
		}
	}

	private void CleanupPass(CodeBlock block, TileComponent component, int bandIndex, int level)
	{
		CoefficientState[] states = block.atow;
		int stride = (int)Math.Pow(2.0, (double)component.atrl);
		int rowStart = 0;
		for (int y = block.atoq; y < block.ator; y += 4)
		{
			int column = rowStart;
			for (int x = block.atoo; x < block.atop; x++, column++)
			{
				int k = 0;
				int index;
				// Run mode needs a full four-row column with none of the four coded yet in this
				// plane, and with no significant neighbour above, below or to either side; checks
				// are skipped at block edges.
				bool runMode = y + 3 < block.ator && (states[column].akvu & 2) == 0 && (states[column + stride].akvu & 2) == 0 && (states[column + 2 * stride].akvu & 2) == 0 && (states[column + 3 * stride].akvu & 2) == 0 && (x == block.atoo || y == block.atoq || (states[column - stride - 1].akvu & 1) == 0) && (y == block.atoq || (states[column - stride].akvu & 1) == 0) && (x == block.atop - 1 || y == block.atoq || (states[column - stride + 1].akvu & 1) == 0) && (x == block.atoo || ((states[column - 1].akvu & 1) == 0 && (states[column + stride - 1].akvu & 1) == 0 && (states[column + 2 * stride - 1].akvu & 1) == 0 && (states[column + 3 * stride - 1].akvu & 1) == 0)) && (x == block.atop - 1 || ((states[column + 1].akvu & 1) == 0 && (states[column + stride + 1].akvu & 1) == 0 && (states[column + 2 * stride + 1].akvu & 1) == 0 && (states[column + 3 * stride + 1].akvu & 1) == 0)) && (x == block.atoo || y + 4 == block.ator || (states[column + 4 * stride - 1].akvu & 1) == 0) && (y + 4 == block.ator || (states[column + 4 * stride].akvu & 1) == 0) && (x == block.atop - 1 || y + 4 == block.ator || (states[column + 4 * stride + 1].akvu & 1) == 0);
				if (runMode)
				{
					// A 0 decision means all four samples stay zero in this plane; a 1 means one
					// of them becomes significant.
					if (block.atpa.akle(17u, block.atpb) != 0)
					{
						// Two bits, most significant first, give the row of the first significant
						// sample. Bits 1 then 0 give row 2.
						k = block.atpa.akle(18u, block.atpb);
						k = (k << 1 | block.atpa.akle(18u, block.atpb));
						index = column;
						// Rows above it are zero for this plane, so only their plane count moves.
						for (int skipped = 0; skipped < k; skipped++, index += stride)
						{
							states[index].akvv++;
						}
						states[index].akvu |= 5;
						states[index].akvw = (states[index].akvw << 1 | 1);
						states[index].akvv++;
						// The neutral sign context is used because run mode guarantees that no
						// neighbour is significant.
						int context = ContextTables.aktg[2, 2, 0];
						int flip = ContextTables.aktg[2, 2, 1];
						if ((block.atpa.akle((uint)context, block.atpb) ^ flip) != 0)
						{
							states[index].akvu |= 128;
						}
						// Normal coding resumes on the row after the run-mode sample.
						k++;
					}
					else
					{
						// All four rows count as coded zeros, and k = 4 skips the per-row loop.
						index = column;
						for (k = 0; k < 4; k++, index += stride)
						{
							states[index].akvv++;
						}
						k = 4;
					}
				}
				// Starts the per-row loop k rows below the top of the stripe column.
				index = column + (k << component.atrl);
				for (; k < 4 && y + k < block.ator; k++, index += stride)
				{
					if ((states[index].akvu & 2) == 0)
					{
						int horizontal = 0;
						int vertical = 0;
						int diagonal = 0;
						int horizontalSign = 2;
						int verticalSign = 2;
						if (x > block.atoo)
						{
							if ((states[index - 1].akvu & 1) != 0)
							{
								horizontal++;
								horizontalSign += (((states[index - 1].akvu & 128) != 0) ? -1 : 1);
							}
							if (y + k > block.atoq)
							{
								diagonal += (states[index - stride - 1].akvu & 1);
							}
							if (y + k < block.ator - 1)
							{
								diagonal += (states[index + stride - 1].akvu & 1);
							}
						}
						if (x < block.atop - 1)
						{
							if ((states[index + 1].akvu & 1) != 0)
							{
								horizontal++;
								horizontalSign += (((states[index + 1].akvu & 128) != 0) ? -1 : 1);
							}
							if (y + k > block.atoq)
							{
								diagonal += (states[index - stride + 1].akvu & 1);
							}
							if (y + k < block.ator - 1)
							{
								diagonal += (states[index + stride + 1].akvu & 1);
							}
						}
						if (y + k > block.atoq && (states[index - stride].akvu & 1) != 0)
						{
							vertical++;
							verticalSign += (((states[index - stride].akvu & 128) != 0) ? -1 : 1);
						}
						if (y + k < block.ator - 1 && (states[index + stride].akvu & 1) != 0)
						{
							vertical++;
							verticalSign += (((states[index + stride].akvu & 128) != 0) ? -1 : 1);
						}
						// Unlike the significance pass, cleanup codes the bit even when context is
						// 0.
						int context = ContextTables.aktf[horizontal, vertical, diagonal, (level == 0) ? 1 : bandIndex];
						if (block.atpa.akle((uint)context, block.atpb) != 0)
						{
							states[index].akvu |= 5;
							states[index].akvw = (states[index].akvw << 1 | 1);
							context = ContextTables.aktg[horizontalSign, verticalSign, 0];
							int flip = ContextTables.aktg[horizontalSign, verticalSign, 1];
							if ((block.atpa.akle((uint)context, block.atpb) ^ flip) != 0)
							{
								states[index].akvu |= 128;
							}
						}
						states[index].akvv++;
					}
					else
					{
						// Samples already coded in this plane are skipped, and their coded flag is
						// cleared so the next bit-plane starts fresh.
						states[index].akvu &= -3;
					}
				}
			}
			rowStart += 4 << component.atrl;
		}
	}

	private bool ReadPacket(System.IO.Stream stream, Tile tile, ResolutionPrecincts precincts)
	{
		int present = 0;
		if (!BitStream.akry(stream, 1, ref present))
		{
			return false;
		}
		// A 0 first bit marks an empty packet: no block of the current resolution contributes.
		if (present == 0)
		{
			this.MarkPacketEmpty(tile, precincts);
			return true;
		}
		if (!this.ReadPacketHeader(stream, tile, precincts))
		{
			return false;
		}
		return true;
	}

	private void MarkPacketEmpty(Tile tile, ResolutionPrecincts precincts)
	{
		for (int i = 0; i < ((tile.atrd == 0) ? 1 : 3); i++)
		{
			PrecinctBand band = precincts.atpx[i];
			for (int j = 0; j < band.atqo; j++)
			{
				for (int k = 0; k < band.atqn; k++)
				{
					CodeBlock block = band.atqs[j * band.atqn + k];
					block.atox = 0;
				}
			}
		}
	}

	private bool ReadPacketHeader(System.IO.Stream stream, Tile tile, ResolutionPrecincts precincts)
	{
		for (int i = 0; i < ((tile.atrd == 0) ? 1 : 3); i++)
		{
			PrecinctBand band = precincts.atpx[i];
			for (int j = 0; j < band.atqo; j++)
			{
				for (int k = 0; k < band.atqn; k++)
				{
					CodeBlock block = band.atqs[j * band.atqn + k];
					// Blocks with no area get no inclusion bits in the header.
					bool empty = block.atoo >= block.atop || block.atoq >= block.ator;
					if (empty)
					{
						block.atox = 0;
					}
					else
					{
						if (!this.ReadInclusion(stream, tile, band, block, k, j))
						{
							return false;
						}
						// Header fields follow only for blocks that the inclusion bits have just
						// included.
						if (block.atox > 0 && !this.ReadCodeBlockHeader(stream, tile, band, block, k, j))
						{
							return false;
						}
					}
				}
			}
		}
		return true;
	}

	private bool ReadInclusion(System.IO.Stream stream, Tile tile, PrecinctBand band, CodeBlock block, int column, int row)
	{
		int bit = 0;
		// A block included in an earlier packet needs a single bit for this layer.
		if (block.atos)
		{
			if (!BitStream.akry(stream, 1, ref bit))
			{
				return false;
			}
			block.atox = bit;
			return true;
		}
		int value = 0;
		int levelStart = 0;
		int node = 0;
		int treeLevel;
		// Walks the inclusion tag tree from the root, whose nodes are stored first, down to the
		// block's leaf, matching the layout that InitTagTrees counts.
		for (treeLevel = band.atqp; treeLevel >= 0; treeLevel--)
		{
			int levelWidth = PrimitiveReader.alhq(band.atqn, treeLevel);
			int levelHeight = PrimitiveReader.alhq(band.atqo, treeLevel);
			// The node covering this block at each level is found by shifting the block's grid
			// position right by the level.
			node = levelStart + (row >> treeLevel) * levelWidth + (column >> treeLevel);
			// An untouched node starts from its parent's value; a touched one resumes from its
			// stored value.
			if (!band.atqq[node].alak && band.atqq[node].alal == 0)
			{
				band.atqq[node].alal = value;
			}
			else
			{
				value = band.atqq[node].alal;
			}
			// Every 0 bit raises the node's lower bound and a 1 bit fixes it, stopping once the
			// bound passes the current layer.
			while (!band.atqq[node].alak && value <= tile.atrf)
			{
				if (!BitStream.akry(stream, 1, ref bit))
				{
					return false;
				}
				if (bit == 1)
				{
					band.atqq[node].alak = true;
				}
				else
				{
					value++;
				}
			}
			band.atqq[node].alal = value;
			// A bound above the current layer means the block first appears in a later layer; the
			// stored values let that later packet resume the walk.
			if (value > tile.atrf)
			{
				break;
			}
			levelStart += levelWidth * levelHeight;
		}
		// The block is included only when the walk reaches the leaf. Example: in layer 0, a root
		// bit 1 and a leaf bit 0 give value 1 > 0, so the block waits.
		block.atox = ((treeLevel < 0) ? 1 : 0);
		return true;
	}

	private bool ReadCodeBlockHeader(System.IO.Stream stream, Tile tile, PrecinctBand band, CodeBlock block, int column, int row)
	{
		int bit = 0;
		// The zero-bit-plane tag tree is decoded only on first inclusion, with no layer limit.
		if (!block.atos)
		{
			int value = 0;
			int levelStart = 0;
			int node = 0;
			for (int treeLevel = band.atqp; treeLevel >= 0; treeLevel--)
			{
				int levelWidth = PrimitiveReader.alhq(band.atqn, treeLevel);
				int levelHeight = PrimitiveReader.alhq(band.atqo, treeLevel);
				node = levelStart + (row >> treeLevel) * levelWidth + (column >> treeLevel);
				if (!band.atqr[node].alak && band.atqr[node].alal == 0)
				{
					band.atqr[node].alal = value;
				}
				else
				{
					value = band.atqr[node].alal;
				}
				while (!band.atqr[node].alak)
				{
					if (!BitStream.akry(stream, 1, ref bit))
					{
						return false;
					}
					if (bit == 1)
					{
						band.atqr[node].alak = true;
					}
					else
					{
						value++;
					}
				}
				band.atqr[node].alal = value;
				levelStart += levelWidth * levelHeight;
			}
			// The leaf value is the number of skipped most-significant bit-planes, used by the
			// dequantization shift.
			block.atov = value;
		}
		int passes = 0;
		if (!this.ReadPassCount(stream, ref passes))
		{
			return false;
		}
		block.atoy = passes;
		// Each 1 bit raises the block's length-indicator base atot, which starts at 3 in
		// InitCodeBlocks and persists for later packets.
		while (true)
		{
			if (!BitStream.akry(stream, 1, ref bit))
			{
				return false;
			}
			if (bit == 0)
			{
				break;
			}
			block.atot++;
		}
		int lengthBits = block.atot;
		// Adds floor(log2(passes)) bits. Example: atot 3 and 5 passes add two bits (5>>1 = 2, 2>>1
		// = 1), so the length is read from 5 bits.
		for (int count = block.atoy >> 1; count != 0; count >>= 1)
		{
			lengthBits++;
		}
		if (!BitStream.akry(stream, lengthBits, ref bit))
		{
			return false;
		}
		// The byte length of this block's contribution, used by the decoder and subtracted from
		// the tile-part's remaining bytes.
		block.atoz = bit;
		return true;
	}

	/// <summary>
	/// Reads the variable-length pass count: 0 gives 1, 10 gives 2, 11 plus two bits gives 3 to 5,
	/// then five bits give 6 to 36 and seven more give 37 to 164. Example: 11 then 01 gives 4.
	/// </summary>
	private bool ReadPassCount(System.IO.Stream stream, ref int passes)
	{
		int value = 0;
		if (!BitStream.akry(stream, 1, ref value))
		{
			return false;
		}
		if (value == 0)
		{
			passes = 1;
			return true;
		}
		if (!BitStream.akry(stream, 1, ref value))
		{
			return false;
		}
		if (value == 0)
		{
			passes = 2;
			return true;
		}
		if (!BitStream.akry(stream, 2, ref value))
		{
			return false;
		}
		if (value < 3)
		{
			passes = 3 + value;
			return true;
		}
		if (!BitStream.akry(stream, 5, ref value))
		{
			return false;
		}
		if (value < 31)
		{
			passes = 6 + value;
		}
		else
		{
			if (!BitStream.akry(stream, 7, ref value))
			{
				return false;
			}
			passes = 37 + value;
		}
		return true;
	}

	private bool InitTile(System.IO.Stream stream, int tileIndex)
	{
		Tile tile = this.header.atps[tileIndex];
		// Tiles are numbered row-major across a grid atpq tiles wide.
		int tileRow = tileIndex / this.header.atpq;
		int tileColumn = tileIndex % this.header.atpq;
		// The tile cell is clipped to the image area. Example: atpn 0, atpl 256, column 2, atph
		// 600 gives x from 512 to 600.
		tile.atqx = Math.Max(this.header.atpn + tileColumn * this.header.atpl, this.header.atpj);
		tile.atqz = Math.Max(this.header.atpo + tileRow * this.header.atpm, this.header.atpk);
		tile.atqy = Math.Min(this.header.atpn + (tileColumn + 1) * this.header.atpl, this.header.atph);
		tile.atra = Math.Min(this.header.atpo + (tileRow + 1) * this.header.atpm, this.header.atpi);
		// Reset so that InitTileComponent leaves the largest level count of any component, which
		// is the resolution limit AdvanceProgression wraps at.
		tile.atrb = 0;
		for (int index = 0; index < this.header.atpp; index++)
		{
			this.InitTileComponent(tile, index);
		}
		return true;
	}

	private void InitTileComponent(Tile tile, int index)
	{
		TileComponent component = tile.atqt[index];
		tile.atrb = Math.Max(tile.atrb, component.atrk);
		component.atrs = PrimitiveReader.alhp(tile.atqx, component.atrh);
		component.atrt = PrimitiveReader.alhp(tile.atqy, component.atrh);
		component.atru = PrimitiveReader.alhp(tile.atqz, component.atri);
		component.atrv = PrimitiveReader.alhp(tile.atra, component.atri);
		// One sample slot per pixel of the tile-component, written by the band stores and
		// transformed in place.
		component.atrw = new int[(component.atrt - component.atrs) * (component.atrv - component.atru)];
		// Scratch row for Lift: the longer side plus eight slots covers the three or four left and
		// three right extension slots.
		component.atrx = new int[Math.Max(component.atrt - component.atrs, component.atrv - component.atru) + 8];
		for (int level = 0; level <= component.atrk; level++)
		{
			this.InitResolution(component, level);
		}
	}

	private void InitResolution(TileComponent component, int level)
	{
		Resolution resolution = component.atrr[level];
		// Resolutions 0 and 1 share the coarsest shift, and each later level halves it. With atrk
		// 3 the shifts are 3, 3, 2, 1.
		long scale = (level == 0) ? component.atrk : (component.atrk - level + 1L);
		int shift = (int)scale;
		resolution.atqa = PrimitiveReader.alhq(component.atrs, shift);
		resolution.atqb = PrimitiveReader.alhq(component.atrt, shift);
		resolution.atqc = PrimitiveReader.alhq(component.atru, shift);
		resolution.atqd = PrimitiveReader.alhq(component.atrv, shift);
		if (level == 0)
		{
			// Resolution 0 has only the low-pass band, which covers the resolution itself.
			resolution.atqe[0] = resolution.atqa;
			resolution.atqf[0] = resolution.atqb;
			resolution.atqg[0] = resolution.atqc;
			resolution.atqh[0] = resolution.atqd;
		}
		else
		{
			// Bands 0 and 2 are offset horizontally by half the step before scaling, bands 1 and 2
			// vertically, matching the odd positions StoreHighBand writes them to.
			resolution.atqe[0] = (resolution.atqe[2] = PrimitiveReader.alhq(component.atrs - (int)Math.Pow(2.0, (double)(shift - 1)), shift));
			resolution.atqf[0] = (resolution.atqf[2] = PrimitiveReader.alhq(component.atrt - (int)Math.Pow(2.0, (double)(shift - 1)), shift));
			resolution.atqg[0] = resolution.atqc;
			resolution.atqh[0] = resolution.atqd;
			resolution.atqe[1] = resolution.atqa;
			resolution.atqf[1] = resolution.atqb;
			resolution.atqg[1] = (resolution.atqg[2] = PrimitiveReader.alhq(component.atru - (int)Math.Pow(2.0, (double)(shift - 1)), shift));
			resolution.atqh[1] = (resolution.atqh[2] = PrimitiveReader.alhq(component.atrv - (int)Math.Pow(2.0, (double)(shift - 1)), shift));
		}
		// One precinct spans the whole resolution.
		resolution.atqi = new ResolutionPrecincts();
		resolution.atqi.atpt = resolution.atqa;
		resolution.atqi.atpu = resolution.atqb;
		resolution.atqi.atpv = resolution.atqc;
		resolution.atqi.atpw = resolution.atqd;
		this.InitBands(component, resolution, level);
	}

	private void InitBands(TileComponent component, Resolution resolution, int level)
	{
		int count = (level == 0) ? 1 : 3;
		ResolutionPrecincts precincts = resolution.atqi;
		PrecinctBand[] bands = new PrecinctBand[count];
		precincts.atpx = bands;
		for (int i = 0; i < count; i++)
		{
			PrecinctBand band = resolution.atqi.atpx[i] = new PrecinctBand();
			band.atqj = resolution.atqe[i];
			band.atqk = resolution.atqf[i];
			band.atql = resolution.atqg[i];
			band.atqm = resolution.atqh[i];
			// Code-block columns and rows are counted between the grid lines on either side of the
			// band, using the block-size exponents.
			band.atqn = PrimitiveReader.alhq(band.atqk, component.atrl) - PrimitiveReader.alhr(band.atqj, component.atrl);
			band.atqo = PrimitiveReader.alhq(band.atqm, component.atrm) - PrimitiveReader.alhr(band.atql, component.atrm);
			// atqp becomes the number of bits in max-1, i.e. the tag-tree depth. A maximum of 5
			// gives 3, and a maximum of 0 or 1 gives 0.
			int size = Math.Max(band.atqn, band.atqo);
			band.atqp = 0;
			size--;
			while (size > 0)
			{
				band.atqp++;
				size >>= 1;
			}
			this.InitTagTrees(band);
			this.InitCodeBlocks(component, band);
		}
	}

	private void InitTagTrees(PrecinctBand band)
	{
		int count = 0;
		// Sums the node counts of every level, from the root down to the leaves.
		for (int i = band.atqp; i >= 0; i--)
		{
			count += PrimitiveReader.alhq(band.atqn, i) * PrimitiveReader.alhq(band.atqo, i);
		}
		band.atqq = new TagTreeNode[count];
		band.atqr = new TagTreeNode[count];
		for (int j = 0; j < count; j++)
		{
			band.atqq[j].alak = (band.atqr[j].alak = false);
			band.atqq[j].alal = (band.atqr[j].alal = 0);
		}
	}

	private void InitCodeBlocks(TileComponent component, PrecinctBand band)
	{
		band.atqs = new CodeBlock[band.atqn * band.atqo];
		for (int index = 0; index < band.atqn * band.atqo; index++)
		{
			band.atqs[index] = new CodeBlock();
		}
		int firstColumn = PrimitiveReader.alhr(band.atqj, component.atrl);
		int firstRow = PrimitiveReader.alhr(band.atql, component.atrm);
		CodeBlock[] blocks = band.atqs;
		uint blockWidth = (uint)Math.Pow(2.0, (double)component.atrl);
		uint blockHeight = (uint)Math.Pow(2.0, (double)component.atrm);
		int blockIndex = 0;
		for (int i = 0; i < band.atqo; i++)
		{
			for (int j = 0; j < band.atqn; j++)
			{
				// The first block in a row or column starts at the band's edge instead of at the
				// grid line.
				blocks[blockIndex].atoo = Math.Max(band.atqj, firstColumn + j << component.atrl);
				blocks[blockIndex].atop = (int)Math.Min((long)band.atqk, blocks[blockIndex].atoo + blockWidth);
				blocks[blockIndex].atoq = Math.Max(band.atql, firstRow + i << component.atrm);
				blocks[blockIndex].ator = (int)Math.Min((long)band.atqm, blocks[blockIndex].atoq + blockHeight);
				// New blocks: not yet included, length base 3, first pass cleanup, and no skipped
				// bit-planes until the tag tree is read.
				blocks[blockIndex].atos = false;
				blocks[blockIndex].atot = 3;
				blocks[blockIndex].atou = CodeBlockPass.Cleanup;
				blocks[blockIndex].atov = 0;
				// The state array is allocated at full block size even when the block is clipped,
				// which fixes the row stride used by every pass.
				this.InitCoefficients(blocks[blockIndex], blockWidth * blockHeight);
				blockIndex++;
			}
		}
	}

	private void InitCoefficients(CodeBlock block, uint count)
	{
		block.atow = new CoefficientState[(int)count];
		for (uint index = 0u; index < count; index += 1u)
		{
			block.atow[index].akvv = 0;
			block.atow[index].akvu = 0;
			block.atow[index].akvw = 0;
		}
	}

	private bool ProcessMarker(System.IO.Stream stream, int marker, int length)
	{
		switch (marker)
		{
		// These markers have no segment here to parse; ReadCodestream and ReadTilePart act on
		// them.
		case 65359:
		case 65424:
		case 65427:
		case 65497:
			break;
		case 65361:
			if (!this.ReadImageSize(stream))
			{
				return false;
			}
			break;
		case 65362:
			if (!this.ReadCodingStyle(stream))
			{
				return false;
			}
			break;
		case 65363:
			if (!this.ReadComponentCodingStyle(stream))
			{
				return false;
			}
			break;
		case 65372:
			if (!this.ReadQuantization(stream, length))
			{
				return false;
			}
			break;
		case 65373:
			if (!this.ReadComponentQuantization(stream, length))
			{
				return false;
			}
			break;
		case 65365:
		case 65367:
		case 65368:
		case 65374:
		case 65375:
		case 65376:
		case 65377:
		case 65425:
		case 65426:
			this.SkipSegment(stream, length);
			break;
		case 65380:
			this.SkipSegment(stream, length);
			break;
		// Any other marker makes decoding fail.
		default:
			return false;
		}
		return true;
	}

	private bool ReadImageSize(System.IO.Stream stream)
	{
		int capabilities = 0;
		int width = 0;
		int height = 0;
		int offsetX = 0;
		int offsetY = 0;
		int tileWidth = 0;
		int tileHeight = 0;
		int tileOffsetX = 0;
		int tileOffsetY = 0;
		int components = 0;
		if (!PrimitiveReader.alhm(stream, ref capabilities) || !PrimitiveReader.alhn(stream, ref width) || !PrimitiveReader.alhn(stream, ref height) || !PrimitiveReader.alhn(stream, ref offsetX) || !PrimitiveReader.alhn(stream, ref offsetY) || !PrimitiveReader.alhn(stream, ref tileWidth) || !PrimitiveReader.alhn(stream, ref tileHeight) || !PrimitiveReader.alhn(stream, ref tileOffsetX) || !PrimitiveReader.alhn(stream, ref tileOffsetY) || !PrimitiveReader.alhm(stream, ref components))
		{
			return false;
		}
		// header.akyq takes the image and tile geometry; the component count read here sets how
		// many components the next step reads.
		this.header.akyq(width, height, offsetX, offsetY, tileWidth, tileHeight, tileOffsetX, tileOffsetY, components);
		return this.ReadComponentSizes(stream);
	}

	private bool ReadComponentSizes(System.IO.Stream stream)
	{
		// Called with the tile count from the grid set by akyq; the loop below fills tile 0's
		// components and copies them to every other tile.
		this.header.akyr(this.header.atpq * this.header.atpr);
		for (int i = 0; i < this.header.atpp; i++)
		{
			int depth = 0;
			int separationX = 0;
			int separationY = 0;
			if (!PrimitiveReader.alhl(stream, ref depth) || !PrimitiveReader.alhl(stream, ref separationX) || !PrimitiveReader.alhl(stream, ref separationY))
			{
				return false;
			}
			this.header.atps[0].atqt[i].atrg = depth;
			this.header.atps[0].atqt[i].atrh = separationX;
			this.header.atps[0].atqt[i].atri = separationY;
			// Bit 7 of the byte is the signed flag and the low seven bits hold depth minus one. A
			// byte of 135 means signed with depth 8.
			this.header.atps[0].atqt[i].atry = ((this.header.atps[0].atqt[i].atrg & 128) != 0);
			this.header.atps[0].atqt[i].atrg = (this.header.atps[0].atqt[i].atrg & 127) + 1;
			for (int j = 1; j < this.header.atpq * this.header.atpr; j++)
			{
				this.header.atps[j].atqt[i] = (TileComponent)this.header.atps[0].atqt[i].Clone();
			}
		}
		return true;
	}

	private void SkipSegment(System.IO.Stream stream, int length)
	{
		// The length already read counts its own two bytes, so length-2 bytes are left.
		for (int i = 0; i < length - 2; i++)
		{
			stream.ReadByte();
		}
	}

	private bool ReadCodingStyle(System.IO.Stream stream)
	{
		int style = 0;
		int order = 0;
		int layers = 0;
		int transform = 0;
		int levels = 0;
		int blockWidth = 0;
		int blockHeight = 0;
		int blockStyle = 0;
		int wavelet = 0;
		if (!PrimitiveReader.alhl(stream, ref style) || !PrimitiveReader.alhl(stream, ref order) || !PrimitiveReader.alhm(stream, ref layers) || !PrimitiveReader.alhl(stream, ref transform) || !PrimitiveReader.alhl(stream, ref levels) || !PrimitiveReader.alhl(stream, ref blockWidth) || !PrimitiveReader.alhl(stream, ref blockHeight) || !PrimitiveReader.alhl(stream, ref blockStyle) || !PrimitiveReader.alhl(stream, ref wavelet))
		{
			return false;
		}
		// Code-block sizes are stored as exponents plus 2. Each may be at most 10 and together at
		// most 12, so raw values of 4 and 4 (64 by 64) are accepted.
		blockWidth += 2;
		blockHeight += 2;
		if (blockWidth > 10 || blockHeight > 10 || blockWidth + blockHeight > 12)
		{
			return false;
		}
		Resolution[] sizes = this.ReadPrecinctSizes(stream, style, levels);
		// Writes the same settings into every component of every tile. Component-specific segments
		// read later override one component, so marker order decides the result.
		for (int i = 0; i < this.header.atpq * this.header.atpr; i++)
		{
			this.header.atps[i].atqu = order;
			this.header.atps[i].atqv = layers;
			this.header.atps[i].atqw = transform;
			for (int j = 0; j < this.header.atpp; j++)
			{
				this.header.atps[i].atqt[j].atrj = style;
				this.header.atps[i].atqt[j].atrk = levels;
				this.header.atps[i].atqt[j].atrl = blockWidth;
				this.header.atps[i].atqt[j].atrm = blockHeight;
				this.header.atps[i].atqt[j].atrn = blockStyle;
				this.header.atps[i].atqt[j].atro = wavelet;
				this.header.atps[i].atqt[j].atrr = new Resolution[levels + 1];
				for (int k = 0; k < levels + 1; k++)
				{
					// Each component gets its own copy of the resolution objects, since
					// InitResolution fills them separately.
					this.header.atps[i].atqt[j].atrr[k] = (Resolution)sizes[k].Clone();
				}
			}
		}
		return true;
	}

	private Resolution[] ReadPrecinctSizes(System.IO.Stream stream, int style, int levels)
	{
		Resolution[] array = new Resolution[levels + 1];
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = new Resolution();
		}
		for (int j = 0; j <= levels; j++)
		{
			// With bit 0 of the style set, each resolution has a byte with width in the low nibble
			// and height in the high one; otherwise both are 15.
			if ((style & 1) != 0)
			{
				int size = 0;
				PrimitiveReader.alhl(stream, ref size);
				array[j].atpy = (size & 15);
				array[j].atpz = (size >> 4 & 15);
			}
			else
			{
				array[j].atpy = (array[j].atpz = 15);
			}
		}
		return array;
	}

	private bool ReadComponentCodingStyle(System.IO.Stream stream)
	{
		int component = 0;
		// The component index is read wider when there are more than 256 components.
		if (this.header.atpp > 256)
		{
			if (!PrimitiveReader.alhm(stream, ref component))
			{
				return false;
			}
		}
		else
		{
			if (!PrimitiveReader.alhl(stream, ref component))
			{
				return false;
			}
		}
		int style = 0;
		int levels = 0;
		int blockWidth = 0;
		int blockHeight = 0;
		int blockStyle = 0;
		int wavelet = 0;
		if (!PrimitiveReader.alhl(stream, ref style) || !PrimitiveReader.alhl(stream, ref levels) || !PrimitiveReader.alhl(stream, ref blockWidth) || !PrimitiveReader.alhl(stream, ref blockHeight) || !PrimitiveReader.alhl(stream, ref blockStyle) || !PrimitiveReader.alhl(stream, ref wavelet))
		{
			return false;
		}
		blockWidth += 2;
		blockHeight += 2;
		if (blockWidth > 10 || blockHeight > 10 || blockWidth + blockHeight > 12)
		{
			return false;
		}
		// The index is checked only after the fields are read, but before anything is written.
		if (component < 0 || component >= this.header.atpp)
		{
			return false;
		}
		// Keeps every style bit already set for the component except bit 0, which comes from this
		// segment. Example: existing 6 with new 1 gives 7.
		style = (this.header.atps[0].atqt[component].atrj & -2 | style & 1);
		Resolution[] sizes = this.ReadPrecinctSizes(stream, style, levels);
		for (int j = 0; j < this.header.atpq * this.header.atpr; j++)
		{
			this.header.atps[j].atqt[component].atrj = style;
			this.header.atps[j].atqt[component].atrk = levels;
			this.header.atps[j].atqt[component].atrl = blockWidth;
			this.header.atps[j].atqt[component].atrm = blockHeight;
			this.header.atps[j].atqt[component].atrn = blockStyle;
			this.header.atps[j].atqt[component].atro = wavelet;
			this.header.atps[j].atqt[component].atrr = new Resolution[levels + 1];
			for (int k = 0; k < levels + 1; k++)
			{
				this.header.atps[j].atqt[component].atrr[k] = (Resolution)sizes[k].Clone();
			}
		}
		return true;
	}

	private bool ReadQuantization(System.IO.Stream stream, int length)
	{
		int style = 0;
		PrimitiveReader.alhl(stream, ref style);
		int[] values;
		// The low five bits choose the layout. Bits 5 to 7 (guard bits) are kept in atrq for the
		// dequantization code.
		switch (style & 31)
		{
		case 0:
			// One entry per band, and the segment length less three gives the count.
			values = new int[length - 3];
			for (int i = 0; i < values.Length; i++)
			{
				PrimitiveReader.alhl(stream, ref values[i]);
			}
			break;
		// A single entry from which every band's step is taken.
		case 1:
			values = new int[1];
			PrimitiveReader.alhm(stream, ref values[0]);
			break;
		case 2:
			// Two-byte entries, one per band. A segment length of 22 gives (22-3)/2 = 9 entries.
			values = new int[(length - 3) / 2];
			for (int i = 0; i < values.Length; i++)
			{
				PrimitiveReader.alhm(stream, ref values[i]);
			}
			break;
		default:
			return false;
		}
		// Every component of every tile receives a reference to the same array.
		for (int j = 0; j < this.header.atpq * this.header.atpr; j++)
		{
			for (int k = 0; k < this.header.atpp; k++)
			{
				this.header.atps[j].atqt[k].atrp = values;
				this.header.atps[j].atqt[k].atrq = style;
			}
		}
		return true;
	}

	private bool ReadComponentQuantization(System.IO.Stream stream, int length)
	{
		int component = 0;
		if (this.header.atpp > 256)
		{
			if (!PrimitiveReader.alhm(stream, ref component))
			{
				return false;
			}
		}
		else
		{
			if (!PrimitiveReader.alhl(stream, ref component))
			{
				return false;
			}
		}
		if (component < 0 || component >= this.header.atpp)
		{
			return false;
		}
		int style = 0;
		PrimitiveReader.alhl(stream, ref style);
		int[] values;
		switch (style & 31)
		{
		case 0:
			// The component index adds one or two bytes to the fixed part, depending on how many
			// components there are.
			values = new int[length - ((this.header.atpp > 256) ? 5 : 4)];
			for (int i = 0; i < values.Length; i++)
			{
				PrimitiveReader.alhl(stream, ref values[i]);
			}
			break;
		case 1:
			values = new int[1];
			PrimitiveReader.alhm(stream, ref values[0]);
			break;
		case 2:
			values = new int[(length - ((this.header.atpp > 256) ? 5 : 4)) / 2];
			for (int i = 0; i < values.Length; i++)
			{
				PrimitiveReader.alhm(stream, ref values[i]);
			}
			break;
		default:
			return false;
		}
		for (int j = 0; j < this.header.atpq * this.header.atpr; j++)
		{
			this.header.atps[j].atqt[component].atrp = values;
			this.header.atps[j].atqt[component].atrq = style;
		}
		return true;
	}

	private bool ReadMarker(System.IO.Stream stream, ref int marker, ref int length)
	{
		PrimitiveReader.alhm(stream, ref marker);
		// These codes have no length field, so the length is set to 0 and nothing more is read.
		if ((marker >= 65328 && marker <= 65343) || marker == 65359 || marker == 65426 || marker == 65427 || marker == 65497)
		{
			length = 0;
			return true;
		}
		return PrimitiveReader.alhm(stream, ref length);
	}
}
