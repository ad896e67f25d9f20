/*
 * Decodes a JPEG 2000 file from a stream into one byte per component per pixel, held in a
 * MemoryStream. The constructor runs the phases in a fixed order: it checks the first two boxes,
 * then walks boxes until the codestream. Codestream parsing fills the shared `layout` with
 * geometry, coding and quantization parameters. It then sets up tiles and entropy-decodes code
 * blocks into per-point bit-plane state. Next, each tile is dequantized, inverse-wavelet
 * transformed, component-transformed and level-shifted in place inside its tile components, and
 * the samples are copied into the output buffer. Any failing phase makes the constructor throw
 * NotSupportedException.
 */
using System;
using System.IO;

internal class ImageDecoder
{
	/// <summary>
	/// Created only after the signature check passes. Box and marker readers fill it; the decoding
	/// steps then rewrite its tile component sample buffers in place.
	/// </summary>
	private ImageLayout layout;

	/// <summary>
	/// Set once, at the end of the constructor. After WritePixels its Position is at the end of the
	/// data, so a reader has to seek back to zero first.
	/// </summary>
	private MemoryStream decodedImage;

	internal MemoryStream DecodedImage => decodedImage;

	/// <summary>
	/// The phases depend on each other. ReadBoxes needs `layout` to exist, DecodeTiles needs the
	/// code blocks filled by ReadBoxes, and WritePixels needs the shifted and clamped samples.
	/// </summary>
	public ImageDecoder(Stream stream)
	{
		if (!ReadSignature(stream))
		{
			throw new NotSupportedException();
		}
		layout = new ImageLayout();
		if (!ReadBoxes(stream))
		{
			throw new NotSupportedException();
		}
		if (!DecodeTiles())
		{
			throw new NotSupportedException();
		}
		decodedImage = WritePixels();
	}

	/// <summary>
	/// Pixels are stored at their absolute image coordinates, row-major and interleaved by
	/// component. For example, with apue=4 and apum=3, component 2 of pixel (x=1, y=2) goes to
	/// index (2*4+1)*3+2 = 29.
	/// </summary>
	private MemoryStream WritePixels()
	{
		MemoryStream result = new MemoryStream();
		// Positions not covered by any tile's range stay zero.
		byte[] pixels = new byte[layout.apue * layout.apuf * layout.apum];
		foreach (Tile tile in layout.apup)
		{
			for (int y = tile.apvw; y < tile.apvx; y++)
			{
				for (int x = tile.apvu; x < tile.apvv; x++)
				{
					for (int component = 0; component < layout.apum; component++)
					{
						TileComponent tileComponent = tile.apvq[component];
						// Maps image row y into the component's local rows: divide by the vertical
						// subsampling apwf, subtract the component origin apwr, then clamp into
						// [0, rows-1]. With apwf=2, apwr=0 and y=5, the row is 2.
						int row = Math.Min(Math.Max(y / tileComponent.apwf - tileComponent.apwr, 0), tileComponent.apws - tileComponent.apwr - 1);
						int column = Math.Min(Math.Max(x / tileComponent.apwe - tileComponent.apwp, 0), tileComponent.apwq - tileComponent.apwp - 1);
						// The byte cast keeps only the low eight bits of the sample after
						// ShiftAndClamp.
						pixels[(y * layout.apue + x) * layout.apum + component] = (byte)tileComponent.apwt[row * (tileComponent.apwq - tileComponent.apwp) + column];
					}
				}
			}
		}
		result.Write(pixels, 0, pixels.Length);
		return result;
	}

	/// <summary>
	/// Each agzt call moves the reader to the next box and sets Type. The first box must be the
	/// signature and the second the file type, or the decode fails.
	/// </summary>
	private bool ReadSignature(Stream stream)
	{
		BoxReader box = new BoxReader();
		box.agzt(stream);
		if (box.Type != SignatureKind.Signature)
		{
			return false;
		}
		box.agzt(stream);
		if (box.Type != SignatureKind.FileType)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Reads boxes until the codestream has been parsed. Colour specification and image header
	/// boxes can fail the decode. The other types listed only read fields, and unlisted types do
	/// nothing in the switch.
	/// </summary>
	private bool ReadBoxes(Stream stream)
	{
		BoxReader box = new BoxReader();
		bool codestreamRead = false;
		while (box.agzt(stream))
		{
			switch (box.Type)
			{
			case SignatureKind.ColourSpecification:
				if (!ReadColourSpecification(box))
				{
					return false;
				}
				break;
			case SignatureKind.Codestream:
				// The codestream is parsed from the outer stream itself rather than from the box
				// data. This consumes everything up to the closing marker.
				if (!ReadCodestream(stream))
				{
					return false;
				}
				codestreamRead = true;
				break;
			case SignatureKind.ImageHeader:
				if (!ReadImageHeader(box))
				{
					return false;
				}
				break;
			case SignatureKind.DisplayResolution:
				ReadDisplayResolution(box);
				break;
			}
			// Stops straight after the codestream, so no further box header is read past the
			// closing marker.
			if (codestreamRead)
			{
				break;
			}
		}
		return true;
	}

	/// <summary>
	/// Reads the six resolution fields in order from the box data. The values stay in locals.
	/// </summary>
	private void ReadDisplayResolution(BoxReader box)
	{
		int verticalNumerator = 0;
		int verticalDenominator = 0;
		int horizontalNumerator = 0;
		int horizontalDenominator = 0;
		int verticalExponent = 0;
		int horizontalExponent = 0;
		ValueReader.ahof(box.aptj, ref verticalNumerator);
		ValueReader.ahof(box.aptj, ref verticalDenominator);
		ValueReader.ahof(box.aptj, ref horizontalNumerator);
		ValueReader.ahof(box.aptj, ref horizontalDenominator);
		ValueReader.ahoe(box.aptj, ref verticalExponent);
		ValueReader.ahoe(box.aptj, ref horizontalExponent);
	}

	/// <summary>
	/// For each tile, every component is rebuilt first, because the component transform mixes
	/// components at the same sample index. The level shift comes after, since both transforms work
	/// on zero-centred values. The only failure is a rejected component transform.
	/// </summary>
	private bool DecodeTiles()
	{
		foreach (Tile tile in layout.apup)
		{
			foreach (TileComponent component in tile.apvq)
			{
				ReconstructComponent(component);
			}
			if (!ApplyComponentTransform(tile))
			{
				return false;
			}
			foreach (TileComponent component in tile.apvq)
			{
				ShiftAndClamp(component);
			}
		}
		return true;
	}

	/// <summary>
	/// Runs only when the tile's apvt flag is 1, as set from the coding style segment. Otherwise
	/// the components pass through unchanged.
	/// </summary>
	private bool ApplyComponentTransform(Tile tile)
	{
		if (tile.apvt == 1)
		{
			// One shared index walks three sample buffers, so at least three components are needed
			// and components 0–2 must have identical subsampling. Component 0's extent is used for
			// all three.
			if (layout.apum < 3 || !(tile.apvq[0].apwe == tile.apvq[1].apwe && tile.apvq[0].apwf == tile.apvq[1].apwf && tile.apvq[2].apwe == tile.apvq[1].apwe && tile.apvq[2].apwf == tile.apvq[1].apwf))
			{
				return false;
			}
			// The apwl==0 path converts with YCbCr-to-RGB factors. Here samples still carry 16
			// fraction bits (ShiftAndClamp removes them later), so the +0.5 before truncation only
			// touches the lowest fraction bit.
			if (tile.apvq[0].apwl == 0)
			{
				int index = 0;
				for (int row = 0; row < tile.apvq[0].apws - tile.apvq[0].apwr; row++)
				{
					for (int column = 0; column < tile.apvq[0].apwq - tile.apvq[0].apwp; column++)
					{
						int luma = tile.apvq[0].apwt[index];
						int blueDiff = tile.apvq[1].apwt[index];
						int redDiff = tile.apvq[2].apwt[index];
						tile.apvq[0].apwt[index] = (int)((double)luma + 1.402 * (double)redDiff + 0.5);
						tile.apvq[1].apwt[index] = (int)((double)luma - 0.34413 * (double)blueDiff - 0.71414 * (double)redDiff + 0.5);
						tile.apvq[2].apwt[index] = (int)((double)luma + 1.772 * (double)blueDiff + 0.5);
						index++;
					}
				}
			}
			else
			{
				int index = 0;
				for (int row = 0; row < tile.apvq[0].apws - tile.apvq[0].apwr; row++)
				{
					for (int column = 0; column < tile.apvq[0].apwq - tile.apvq[0].apwp; column++)
					{
						int luma = tile.apvq[0].apwt[index];
						int blueDiff = tile.apvq[1].apwt[index];
						int redDiff = tile.apvq[2].apwt[index];
						// Integer inverse. The addition binds before >>, so this is luma minus
						// floor((red+blue)/4). For luma=10, blueDiff=3, redDiff=-6: (-3)>>2 = -1,
						// so green is 11, component 2 becomes 14 and component 0 becomes 5.
						int green = luma - (redDiff + blueDiff >> 2);
						// Component 1 is overwritten first; its old value is already held in
						// blueDiff.
						tile.apvq[1].apwt[index] = green;
						tile.apvq[2].apwt[index] = blueDiff + green;
						tile.apvq[0].apwt[index] = redDiff + green;
						index++;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// apwv marks a signed component, and apwd is its bit depth. Both come from ReadComponentSizes.
	/// Note that `1 &lt;&lt; apwd - 1` means 1 &lt;&lt; (apwd-1), because subtraction binds first.
	/// </summary>
	private void ShiftAndClamp(TileComponent component)
	{
		if (component.apwv)
		{
			// For an 8-bit signed component the range is [-128, 127].
			int minimum = -(1 << component.apwd - 1);
			int maximum = -minimum - 1;
			int index = 0;
			for (int row = 0; row < component.apws - component.apwr; row++)
			{
				for (int column = 0; column < component.apwq - component.apwp; column++)
				{
					int value = component.apwt[index];
					if (component.apwl == 0)
					{
						// Drops the 16 fixed-point fraction bits added in the apwl==0 path. The
						// arithmetic shift rounds toward negative infinity.
						value >>= 16;
					}
					value = Math.Max(value, minimum);
					value = Math.Min(value, maximum);
					component.apwt[index++] = value;
				}
			}
		}
		else
		{
			// Unsigned samples get the DC offset added back, then are clamped. With 8 bits, shift
			// is 128 and maximum is 255, so a reconstructed -5 becomes 123.
			int maximum = (1 << component.apwd) - 1;
			int shift = 1 << component.apwd - 1;
			int index = 0;
			for (int row = 0; row < component.apws - component.apwr; row++)
			{
				for (int column = 0; column < component.apwq - component.apwp; column++)
				{
					int value = component.apwt[index];
					if (component.apwl == 0)
					{
						value >>= 16;
					}
					value += shift;
					value = Math.Max(value, 0);
					value = Math.Min(value, maximum);
					component.apwt[index++] = value;
				}
			}
		}
	}

	/// <summary>
	/// Dequantizes the single low band of resolution 0 into the sample buffer, then lets
	/// InverseWavelet expand it level by level.
	/// </summary>
	private void ReconstructComponent(TileComponent component)
	{
		Resolution resolution = component.apwo[0];
		ResolutionLevel level = resolution.apvf;
		Subband subband = level.apuu[0];
		// The low five bits of apwn select the quantization style and the top three bits are the
		// guard bit count. For style 0, each apwm entry carries its exponent in bits 3–7.
		int style = component.apwn & 0x1F;
		int guardBits = (component.apwn >> 5) & 7;
		int magnitudeBits;
		double stepSize = 0.0;
		if (style == 0)
		{
			int exponent = (component.apwm[0] >> 3) & 0x1F;
			// Example: apwn=0x40 gives 2 guard bits, and apwm[0]=0x48 gives exponent 9, so
			// magnitudeBits is 10, or 26 once the apwl==0 path adds 16.
			magnitudeBits = guardBits + exponent - 1;
		}
		else
		{
			magnitudeBits = guardBits - 1 + component.apwd;
			// The low 11 bits are a mantissa, giving a factor in [1, 2). A mantissa of 1024 gives
			// 1.5.
			stepSize = (2048 + (component.apwm[0] & 0x7FF)) / 2048.0;
		}
		if (component.apwl == 0)
		{
			magnitudeBits += 16;
		}
		DequantizeLowBand(component, subband, subband.apvp, magnitudeBits, style, stepSize);
		InverseWavelet(component);
	}

	/// <summary>
	/// Writes each code block of the low band into apwt at its position relative to the subband
	/// origin (apvg, apvi). The row width is the full component width, so the band fills the
	/// buffer's top-left corner. stride is the nominal code-block width, which is the row pitch of
	/// the aptt point array.
	/// </summary>
	private void DequantizeLowBand(TileComponent component, Subband subband, CodeBlock[] blocks, int magnitudeBits, int style, double stepSize)
	{
		int stride = (int)Math.Pow(2.0, component.apwi);
		int blockIndex = 0;
		for (int blockRow = 0; blockRow < subband.apvl; blockRow++)
		{
			for (int blockColumn = 0; blockColumn < subband.apvk; blockColumn++)
			{
				CodeBlock block = blocks[blockIndex];
				int rowOffset = 0;
				for (int row = block.aptn; row < block.apto; row++, rowOffset += stride)
				{
					// Target index of the block's first column in this row.
					int target = (row - subband.apvi) * (component.apwq - component.apwp) + (block.aptl - subband.apvg);
					int point = rowOffset;
					for (int column = block.aptl; column < block.aptm; column++, point++)
					{
						int value = block.aptt[point].ahcp;
						if (value != 0)
						{
							// apts is the block's zero bit-plane count from its header, and ahco
							// counts the bit-planes the passes processed for this point. The
							// difference is how far the decoded magnitude must move to reach full
							// precision.
							int shift = magnitudeBits - (block.apts + block.aptt[point].ahco);
							// When bits are missing, the value is scaled up and half of the first
							// missing step is added. For value 5 and shift 3 this gives 40+4 = 44.
							// A negative shift drops extra low bits.
							value = ((shift > 0) ? ((value << shift) + (1 << shift - 1)) : (value >> -shift));
							if (style == 0)
							{
								if (component.apwl == 0)
								{
									// Keeps only the integer part of the 16-bit fixed-point value,
									// discarding the midpoint bias.
									value &= -65536;
								}
							}
							else
							{
								value = (int)((double)value * stepSize);
							}
							// Bit 0x80 of ahcn is the sign decoded in the passes; it is applied
							// after scaling. Zero values skip all of this and stay 0.
							if ((block.aptt[point].ahcn & 0x80) != 0)
							{
								value = -value;
							}
						}
						component.apwt[target++] = value;
					}
				}
				blockIndex++;
			}
		}
	}

	/// <summary>
	/// Levels must run from 1 upward. Each level reads the previous level's output from the
	/// top-left of the same buffer. The output extent is the next resolution's bounds, or the whole
	/// component at the last level.
	/// </summary>
	private void InverseWavelet(TileComponent component)
	{
		for (int level = 1; level <= component.apwh; level++)
		{
			Resolution resolution = component.apwo[level];
			int x0;
			int x1;
			int y0;
			int y1;
			if (level == component.apwh)
			{
				x0 = component.apwp;
				x1 = component.apwq;
				y0 = component.apwr;
				y1 = component.apws;
			}
			else
			{
				Resolution next = component.apwo[level + 1];
				x0 = next.apux;
				x1 = next.apuy;
				y0 = next.apuz;
				y1 = next.apva;
			}
			InverseWaveletLevel(component, level, resolution, x0, y0, x1, y1);
		}
	}

	/// <summary>
	/// Spreads the current low band to the even grid positions, fills the three high bands in
	/// between, then runs the 1D inverse over every row and then every column of the output extent.
	/// </summary>
	private void InverseWaveletLevel(TileComponent component, int level, Resolution resolution, int x0, int y0, int x1, int y1)
	{
		int width = component.apwq - component.apwp;
		// Walks backwards because each target index is at least its source index. Going forwards
		// would overwrite samples that have not been moved yet. For example, with x0=y0=0, source
		// width+1 moves to 2*width+2.
		for (int row = resolution.apva - 1; row >= resolution.apuz; row--)
		{
			for (int column = resolution.apuy - 1; column >= resolution.apux; column--)
			{
				component.apwt[(2 * row - y0) * width + (2 * column - x0)] = component.apwt[(row - resolution.apuz) * width + (column - resolution.apux)];
			}
		}
		DequantizeHighBands(component, resolution, level, x0, y0, x1, y1);
		int offset = 0;
		for (int row = 0; row < y1 - y0; row++)
		{
			InverseTransform1D(component, offset, 1, x0, x1);
			offset += width;
		}
		offset = 0;
		for (int column = 0; column < x1 - x0; column++)
		{
			InverseTransform1D(component, offset, width, y0, y1);
			offset++;
		}
	}

	/// <summary>
	/// Copies one line (step 1 for rows, width for columns) into the scratch array apwu. It extends
	/// the line symmetrically, applies inverse lifting, and copies the result back.
	/// </summary>
	private void InverseTransform1D(TileComponent component, int offset, int step, int start, int end)
	{
		// A single sample at an odd coordinate is a lone high-pass value and is halved. A single
		// even sample is left as it is.
		if (end - start == 1)
		{
			if ((start & 1) != 0)
			{
				component.apwt[offset] >>= 1;
			}
			return;
		}
		// The start offset 3 or 4 makes even coordinates land on odd scratch indices, whatever the
		// parity of start, so the lifting loops can use fixed index parities. It also leaves three
		// or four slots on the left for the extension.
		int first = 3 + (start & 1);
		int last = first + end - start;
		for (int i = 0; i < end - start; i++)
		{
			component.apwu[first + i] = component.apwt[offset + i * step];
		}
		// Index last stands for coordinate end. Mirroring about end-1 maps it to end-2, which is
		// index last-2.
		component.apwu[last] = component.apwu[last - 2];
		// The right side is extended before the left, because ExtendRight reads only in-line
		// samples for short lines.
		ExtendRight(component, start, end, first, last);
		ExtendLeft(component, first);
		if (component.apwl == 0)
		{
			// These loops scale the two sample parities by two table factors, then run four
			// lifting steps, each from the two neighbours. Each step narrows by one index per
			// side, as it uses up one extension slot. Every step truncates to int.
			for (int i = 1; i <= last + 2; i += 2)
			{
				component.apwu[i] = (int)(CodingTables.ahae * component.apwu[i]);
			}
			for (int i = 0; i <= last + 3; i += 2)
			{
				component.apwu[i] = (int)(CodingTables.ahaf * component.apwu[i]);
			}
			for (int i = 1; i <= last + 2; i += 2)
			{
				component.apwu[i] = (int)(component.apwu[i] - CodingTables.ahad * (component.apwu[i - 1] + component.apwu[i + 1]));
			}
			for (int i = 2; i <= last + 1; i += 2)
			{
				component.apwu[i] = (int)(component.apwu[i] - CodingTables.ahac * (component.apwu[i - 1] + component.apwu[i + 1]));
			}
			for (int i = 3; i <= last; i += 2)
			{
				component.apwu[i] = (int)(component.apwu[i] - CodingTables.ahab * (component.apwu[i - 1] + component.apwu[i + 1]));
			}
			for (int i = 4; i <= last - 1; i += 2)
			{
				component.apwu[i] = (int)(component.apwu[i] - CodingTables.ahaa * (component.apwu[i - 1] + component.apwu[i + 1]));
			}
		}
		else
		{
			// Integer inverse lifting. First the even-coordinate samples (odd indices) subtract
			// floor((left+right+2)/4), then the odd-coordinate samples add floor((left+right)/2).
			// The + binds before >>.
			for (int i = 3; i <= last; i += 2)
			{
				component.apwu[i] -= component.apwu[i - 1] + component.apwu[i + 1] + 2 >> 2;
			}
			for (int i = 4; i <= last; i += 2)
			{
				component.apwu[i] += component.apwu[i - 1] + component.apwu[i + 1] >> 1;
			}
		}
		for (int i = 0; i < end - start; i++)
		{
			component.apwt[offset + i * step] = component.apwu[first + i];
		}
	}

	/// <summary>
	/// Fills the three slots past index last with mirrored samples. For lines of two to four
	/// samples, the slots that would reach the left extension are filled from in-line samples
	/// instead, because ExtendLeft has not run yet.
	/// </summary>
	private void ExtendRight(TileComponent component, int start, int end, int first, int last)
	{
		// A two-sample line alternates between its two samples.
		if (end - start == 2)
		{
			component.apwu[last + 1] = component.apwu[first + 1];
			component.apwu[last + 2] = component.apwu[first];
			component.apwu[last + 3] = component.apwu[first + 1];
			return;
		}
		component.apwu[last + 1] = component.apwu[last - 3];
		if (end - start == 3)
		{
			component.apwu[last + 2] = component.apwu[first + 1];
			component.apwu[last + 3] = component.apwu[first + 2];
			return;
		}
		component.apwu[last + 2] = component.apwu[last - 4];
		if (end - start != 4)
		{
			component.apwu[last + 3] = component.apwu[last - 5];
		}
		else
		{
			component.apwu[last + 3] = component.apwu[first + 1];
		}
	}

	/// <summary>
	/// Mirrors about first. With first=3, slot 2 takes 4, slot 1 takes 5 and slot 0 takes 6. A
	/// fourth slot exists only when first is 4. The scratch length of longest side + 8 covers at
	/// most 4 slots on each side.
	/// </summary>
	private void ExtendLeft(TileComponent component, int first)
	{
		component.apwu[first - 1] = component.apwu[first + 1];
		component.apwu[first - 2] = component.apwu[first + 2];
		component.apwu[first - 3] = component.apwu[first + 3];
		if (first == 4)
		{
			component.apwu[0] = component.apwu[first + 4];
		}
	}

	/// <summary>
	/// Builds the per-band parameters for decomposition level `level` and dequantizes the three
	/// high bands into the odd grid positions.
	/// </summary>
	private void DequantizeHighBands(TileComponent component, Resolution resolution, int level, int x0, int y0, int x1, int y1)
	{
		int style = component.apwn & 0x1F;
		int guardBits = (component.apwn >> 5) & 7;
		ResolutionLevel resolutionLevel = resolution.apvf;
		for (int band = 0; band < 3; band++)
		{
			int magnitudeBits;
			double stepSize;
			if (style == 0)
			{
				// apwm entry 0 belongs to the low band, so level 1 uses entries 1–3. Level 2, band
				// 1 uses entry 3*2-2+1 = 5.
				int exponent = (component.apwm[3 * level - 2 + band] >> 3) & 0x1F;
				magnitudeBits = guardBits + exponent - 1;
				stepSize = 0.0;
			}
			else
			{
				// Compared with the low band in ReconstructComponent, bands 0 and 1 get one more
				// magnitude bit and band 2 gets two more.
				magnitudeBits = guardBits + component.apwd;
				if (band == 2)
				{
					magnitudeBits++;
				}
				// Style 1 keeps a single entry, so every band takes its mantissa from apwm[0].
				int value = component.apwm[(style == 1) ? 0 : (3 * level - 2 + band)];
				stepSize = (2048 + (value & 0x7FF)) / 2048.0;
			}
			if (component.apwl == 0)
			{
				magnitudeBits += 16;
			}
			DequantizeBand(component, resolutionLevel, band, magnitudeBits, style, stepSize, x0, y0, x1, y1);
		}
	}

	/// <summary>
	/// Same scaling as DequantizeLowBand, but every value lands on the interleaved grid. Band 0
	/// uses odd columns of even rows, band 1 even columns of odd rows, and band 2 odd columns of
	/// odd rows.
	/// </summary>
	private void DequantizeBand(TileComponent component, ResolutionLevel level, int band, int magnitudeBits, int style, double stepSize, int x0, int y0, int x1, int y1)
	{
		int columnShift = ((band & 1) != 0) ? 0 : 1;
		int rowShift = (band > 0) ? 1 : 0;
		Subband subband = level.apuu[band];
		CodeBlock[] blocks = subband.apvp;
		int blockIndex = 0;
		int stride = (int)Math.Pow(2.0, component.apwi);
		int width = component.apwq - component.apwp;
		for (int blockRow = 0; blockRow < subband.apvl; blockRow++)
		{
			for (int blockColumn = 0; blockColumn < subband.apvk; blockColumn++)
			{
				CodeBlock block = blocks[blockIndex];
				int rowOffset = 0;
				for (int row = block.aptn; row < block.apto; row++, rowOffset += stride)
				{
					// Example: band 2, block starting at column 0, row 0, with x0=y0=0 and width 8
					// gives index 1*8+1 = 9.
					int target = (2 * row + rowShift - y0) * width + (2 * block.aptl + columnShift - x0);
					int point = rowOffset;
					for (int column = block.aptl; column < block.aptm; column++, point++)
					{
						int value = block.aptt[point].ahcp;
						if (value != 0)
						{
							int shift = magnitudeBits - (block.apts + block.aptt[point].ahco);
							value = ((shift > 0) ? ((value << shift) + (1 << shift - 1)) : (value >> -shift));
							if (style == 0)
							{
								if (component.apwl == 0)
								{
									value &= -65536;
								}
							}
							else
							{
								value = (int)((double)value * stepSize);
							}
							if ((block.aptt[point].ahcn & 0x80) != 0)
							{
								value = -value;
							}
						}
						component.apwt[target] = value;
						// Moves two samples along, skipping the position that belongs to the other
						// parity.
						target += 2;
					}
				}
				blockIndex++;
			}
		}
	}

	/// <summary>
	/// Reads the header fields in order from the box data. The values stay in locals and the method
	/// always returns true.
	/// </summary>
	private bool ReadImageHeader(BoxReader box)
	{
		int height = 0;
		int width = 0;
		int componentCount = 0;
		int bitsPerComponent = 0;
		int compression = 0;
		int colourspaceUnknown = 0;
		int intellectualProperty = 0;
		ValueReader.ahog(box.aptj, ref height);
		ValueReader.ahog(box.aptj, ref width);
		ValueReader.ahof(box.aptj, ref componentCount);
		ValueReader.ahoe(box.aptj, ref bitsPerComponent);
		ValueReader.ahoe(box.aptj, ref compression);
		ValueReader.ahoe(box.aptj, ref colourspaceUnknown);
		ValueReader.ahoe(box.aptj, ref intellectualProperty);
		return true;
	}

	/// <summary>
	/// Stores the method and precedence in the layout. Method 1 means an enumerated colour space
	/// follows. The decode fails if any field cannot be read.
	/// </summary>
	private bool ReadColourSpecification(BoxReader box)
	{
		int method = 0;
		int precedence = 0;
		int approximation = 0;
		if (!ValueReader.ahoe(box.aptj, ref method) || !ValueReader.ahoe(box.aptj, ref precedence) || !ValueReader.ahoe(box.aptj, ref approximation))
		{
			return false;
		}
		layout.apud.aptz = method;
		layout.apud.apua = precedence;
		if (layout.apud.aptz == 1 && !ReadEnumeratedColourSpace(box))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Accepts only the colour spaces listed. Any other value makes the method return false, which
	/// fails the whole decode.
	/// </summary>
	private bool ReadEnumeratedColourSpace(BoxReader box)
	{
		int colourSpace = 0;
		if (!ValueReader.ahog(box.aptj, ref colourSpace))
		{
			return false;
		}
		layout.apud.apub.Type = (CommandKind)colourSpace;
		switch (layout.apud.apub.Type)
		{
		case CommandKind.BiLevel:
		case CommandKind.YCbCr1:
		case CommandKind.YCbCr2:
		case CommandKind.YCbCr3:
		case CommandKind.PhotoYcc:
		case CommandKind.Cmy:
		case CommandKind.Cmyk:
		case CommandKind.Ycck:
		case CommandKind.Srgb:
		case CommandKind.Greyscale:
		case CommandKind.Sycc:
		case CommandKind.EsRgb:
		case CommandKind.RommRgb:
		case CommandKind.YPbPr1125:
		case CommandKind.YPbPr1250:
		case CommandKind.EsYcc:
			return true;
		case CommandKind.CieLab:
			// Lab data is accepted only when aptk is 35, which reads seven further values, or 7,
			// which takes the fixed defaults below.
			if (box.aptk == 35)
			{
				if (!ValueReader.ahog(box.aptj, ref layout.apud.apub.apuc.ahdd) || !ValueReader.ahog(box.aptj, ref layout.apud.apub.apuc.ahde) || !ValueReader.ahog(box.aptj, ref layout.apud.apub.apuc.ahdf) || !ValueReader.ahog(box.aptj, ref layout.apud.apub.apuc.ahdg) || !ValueReader.ahog(box.aptj, ref layout.apud.apub.apuc.ahdh) || !ValueReader.ahog(box.aptj, ref layout.apud.apub.apuc.ahdi) || !ValueReader.ahog(box.aptj, ref layout.apud.apub.apuc.ahdj))
				{
					return false;
				}
				return true;
			}
			if (box.aptk != 7)
			{
				return false;
			}
			layout.apud.apub.apuc.ahdd = 100;
			layout.apud.apub.apuc.ahde = 0;
			layout.apud.apub.apuc.ahdf = 255;
			layout.apud.apub.apuc.ahdg = 128;
			layout.apud.apub.apuc.ahdh = 255;
			layout.apud.apub.apuc.ahdi = 96;
			layout.apud.apub.apuc.ahdj = 4470064;
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// First loop: reads main-header marker segments up to the first tile-part start marker
	/// (65424). It requires that size (65361), coding style (65362) and quantization (65372)
	/// segments were seen. Second loop: reads tile parts for as long as they follow each other,
	/// then demands the closing marker 65497.
	/// </summary>
	private bool ReadCodestream(Stream stream)
	{
		int marker = 0;
		int length = 0;
		bool tileStart = false;
		bool hasSize = false;
		bool hasCodingStyle = false;
		bool hasQuantization = false;
		do
		{
			if (!ReadMarker(stream, ref marker, ref length))
			{
				return false;
			}
			switch (marker)
			{
			case 65424:
				tileStart = true;
				break;
			case 65361:
				hasSize = true;
				break;
			case 65362:
				hasCodingStyle = true;
				break;
			case 65372:
				hasQuantization = true;
				break;
			}
			// For 65424 this reads nothing more, and ReadTilePart then reads the rest of that
			// segment's fields.
			if (!ReadMarkerSegment(stream, marker, length))
			{
				return false;
			}
		}
		while (!tileStart);
		if (!hasCodingStyle || !hasQuantization || !hasSize)
		{
			return false;
		}
		do
		{
			if (!ReadTilePart(stream))
			{
				return false;
			}
			if (!ReadMarker(stream, ref marker, ref length))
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

	/// <summary>
	/// Reads the tile index, the tile-part length and the part number and count. It then reads
	/// tile-part header segments until the data-start marker (65427), and decodes packets from the
	/// remaining byte count.
	/// </summary>
	private bool ReadTilePart(Stream stream)
	{
		int tileIndex = 0;
		int remaining = 0;
		int partIndex = 0;
		int partCount = 0;
		int marker = 0;
		int length = 0;
		bool dataStart = false;
		if (!ValueReader.ahof(stream, ref tileIndex) || !ValueReader.ahog(stream, ref remaining) || !ValueReader.ahoe(stream, ref partIndex) || !ValueReader.ahoe(stream, ref partCount))
		{
			return false;
		}
		// The tile index must fall inside the apun × apuo tile grid.
		if (tileIndex >= layout.apun * layout.apuo)
		{
			return false;
		}
		// Removes the tile-part header bytes already consumed from the count, so that remaining
		// counts only what follows.
		remaining -= 12;
		do
		{
			if (!ReadMarker(stream, ref marker, ref length))
			{
				return false;
			}
			// Each segment costs its length plus the two marker bytes. The data-start marker has
			// length 0, so it costs 2.
			remaining -= length + 2;
			if (marker == 65427)
			{
				dataStart = true;
			}
			if (!ReadMarkerSegment(stream, marker, length))
			{
				return false;
			}
		}
		while (!dataStart);
		// Only the first part of a tile allocates its buffers and code blocks. Later parts must
		// keep the state the earlier parts filled.
		if (partIndex == 0)
		{
			SetUpTile(stream, tileIndex);
		}
		return ReadPackets(stream, tileIndex, remaining);
	}

	/// <summary>
	/// Decodes packets until the tile part's byte count runs out. The component and resolution of
	/// each packet come from the tile's progression counters, and AdvanceProgression moves them
	/// after each packet.
	/// </summary>
	private bool ReadPackets(Stream stream, int tileIndex, int remaining)
	{
		Tile tile = layout.apup[tileIndex];
		while (remaining > 0)
		{
			TileComponent component = tile.apvq[tile.apvz];
			Resolution resolution = component.apwo[tile.apwa];
			ResolutionLevel level = resolution.apvf;
			// BitSource gets the byte budget before the header and reports what is left after it.
			// The body's block lengths are then subtracted from that updated count.
			BitSource.agys(remaining);
			if (!ReadPacketHeader(stream, tile, level))
			{
				return false;
			}
			remaining = BitSource.agyt(stream);
			DecodePacketBody(stream, component, resolution, level, tile.apwa, ref remaining);
			AdvanceProgression(tile);
		}
		return true;
	}

	/// <summary>
	/// Steps the counters apvz (component, 0..apum-1), apwa (resolution, 0..apvy) and apwc (layer,
	/// 0..apvs-1) in the order apvr selects. In case 0 the component changes fastest: with 3
	/// components, 0,1,2 then resolution + 1. When the outermost counter wraps it returns to 0.
	/// </summary>
	private void AdvanceProgression(Tile tile)
	{
		switch (tile.apvr)
		{
		case 0:
			if (++tile.apvz == layout.apum)
			{
				tile.apvz = 0;
				if (++tile.apwa == tile.apvy + 1)
				{
					tile.apwa = 0;
					if (++tile.apwc == tile.apvs)
					{
						tile.apwc = 0;
					}
				}
			}
			break;
		// Component fastest, then layer, then resolution.
		case 1:
			if (++tile.apvz == layout.apum)
			{
				tile.apvz = 0;
				if (++tile.apwc == tile.apvs)
				{
					tile.apwc = 0;
					if (++tile.apwa == tile.apvy + 1)
					{
						tile.apwa = 0;
					}
				}
			}
			break;
		// Layer fastest, then component, then resolution.
		case 2:
			if (++tile.apwc == tile.apvs)
			{
				tile.apwc = 0;
				if (++tile.apvz == layout.apum)
				{
					tile.apvz = 0;
					if (++tile.apwa == tile.apvy + 1)
					{
						tile.apwa = 0;
					}
				}
			}
			break;
		case 3:
		// Layer fastest, then resolution, then component.
		case 4:
			if (++tile.apwc == tile.apvs)
			{
				tile.apwc = 0;
				if (++tile.apwa == tile.apvy + 1)
				{
					tile.apwa = 0;
					if (++tile.apvz == layout.apum)
					{
						tile.apvz = 0;
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Resolution 0 has only its low band; the others have three. Only blocks the header marked as
	/// included are decoded, and aptw bytes are charged against remaining for each one.
	/// </summary>
	private bool DecodePacketBody(Stream stream, TileComponent component, Resolution resolution, ResolutionLevel level, int resolutionIndex, ref int remaining)
	{
		for (int band = 0; band < ((resolutionIndex == 0) ? 1 : 3); band++)
		{
			Subband subband = level.apuu[band];
			for (int row = 0; row < subband.apvl; row++)
			{
				for (int column = 0; column < subband.apvk; column++)
				{
					CodeBlock block = subband.apvp[row * subband.apvk + column];
					if (block.aptu > 0)
					{
						DecodeCodeBlock(stream, block, component, band, resolutionIndex);
						remaining -= block.aptw;
						// From now on the block's inclusion needs a single bit, and ReadBlockInfo
						// no longer reads its zero bit-plane tree.
						block.aptp = true;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Runs aptv coding passes, each continuing from the mode stored in aptr. This lets a block
	/// spread over several packets resume at the right pass.
	/// </summary>
	private void DecodeCodeBlock(Stream stream, CodeBlock block, TileComponent component, int band, int resolutionIndex)
	{
		PrepareDecoder(stream, block);
		for (int pass = 0; pass < block.aptv; pass++)
		{
			RunCodingPass(stream, block, block.aptr, component, band, resolutionIndex);
		}
		block.aptx.agrw();
	}

	/// <summary>
	/// The first contribution creates the arithmetic decoder over aptw bytes and 19 context states,
	/// giving contexts 0, 17 and 18 their starting values. A block that already has a decoder keeps
	/// it and its contexts, and agrv is given the new length.
	/// </summary>
	private void PrepareDecoder(Stream stream, CodeBlock block)
	{
		if (block.aptx != null)
		{
			block.aptx.agrv(block.aptw);
			return;
		}
		block.aptx = new ArithmeticDecoder();
		block.aptx.agrt(stream, block.aptw);
		block.aptx.agru();
		block.apty = new ContextStates(19);
		block.apty.agsk(0, 4, 0);
		block.apty.agsk(17, 3, 0);
		block.apty.agsk(18, 46, 0);
	}

	/// <summary>
	/// The passes cycle cleanup → significance → refinement → cleanup. Blocks start in Cleanup mode
	/// (CreateCodeBlocks), so aptv=4 gives cleanup, significance, refinement, cleanup.
	/// </summary>
	private bool RunCodingPass(Stream stream, CodeBlock block, ModeFlag pass, TileComponent component, int band, int resolutionIndex)
	{
		switch (pass)
		{
		case ModeFlag.SignificancePropagation:
			SignificancePass(block, component, band, resolutionIndex);
			block.aptr = ModeFlag.MagnitudeRefinement;
			break;
		case ModeFlag.MagnitudeRefinement:
			RefinementPass(block, component, band, resolutionIndex);
			block.aptr = ModeFlag.Cleanup;
			break;
		case ModeFlag.Cleanup:
			CleanupPass(block, component, band, resolutionIndex);
			block.aptr = ModeFlag.SignificancePropagation;
			break;
		}
		return true;
	}

	/// <summary>
	/// Scans the block in stripes of four rows, column by column within a stripe. The points are
	/// row-major with a row pitch of stride. ahcn flags: 1 means significant, 2 means coded in this
	/// bit-plane, 4 means significant but not yet refined, and 0x80 means negative.
	/// </summary>
	private void SignificancePass(CodeBlock block, TileComponent component, int band, int resolutionIndex)
	{
		PointInfo[] points = block.aptt;
		int stride = (int)Math.Pow(2.0, component.apwi);
		int stripeOffset = 0;
		for (int row = block.aptn; row < block.apto; row += 4)
		{
			int offset = stripeOffset;
			for (int column = block.aptl; column < block.aptm; column++, offset++)
			{
				int index = offset;
				for (int k = 0; k < 4 && row + k < block.apto; k++, index += stride)
				{
					// Points that are already significant are left to RefinementPass.
					if ((points[index].ahcn & 1) != 0)
					{
						continue;
					}
					// horizontal and vertical count significant neighbours (0–2) and diagonal
					// counts 0–4. The two sign sums start at 2 and move ±1 per significant
					// neighbour according to its sign, giving table indices 0–4.
					int horizontal = 0;
					int vertical = 0;
					int diagonal = 0;
					int horizontalSign = 2;
					int verticalSign = 2;
					if (column > block.aptl)
					{
						if ((points[index - 1].ahcn & 1) != 0)
						{
							horizontal++;
							horizontalSign += ((points[index - 1].ahcn & 0x80) != 0) ? (-1) : 1;
						}
						if (row + k > block.aptn)
						{
							diagonal += points[index - stride - 1].ahcn & 1;
						}
						if (row + k < block.apto - 1)
						{
							diagonal += points[index + stride - 1].ahcn & 1;
						}
					}
					if (column < block.aptm - 1)
					{
						if ((points[index + 1].ahcn & 1) != 0)
						{
							horizontal++;
							horizontalSign += ((points[index + 1].ahcn & 0x80) != 0) ? (-1) : 1;
						}
						if (row + k > block.aptn)
						{
							diagonal += points[index - stride + 1].ahcn & 1;
						}
						if (row + k < block.apto - 1)
						{
							diagonal += points[index + stride + 1].ahcn & 1;
						}
					}
					if (row + k > block.aptn && (points[index - stride].ahcn & 1) != 0)
					{
						vertical++;
						verticalSign += ((points[index - stride].ahcn & 0x80) != 0) ? (-1) : 1;
					}
					if (row + k < block.apto - 1 && (points[index + stride].ahcn & 1) != 0)
					{
						vertical++;
						verticalSign += ((points[index + stride].ahcn & 0x80) != 0) ? (-1) : 1;
					}
					// The resolution 0 low band is looked up with band index 1. A context of 0
					// means no significant neighbours, so the point is left for CleanupPass.
					int context = CodingTables.agzy[horizontal, vertical, diagonal, (resolutionIndex == 0) ? 1 : band];
					if (context != 0)
					{
						if (block.aptx.agrx((uint)context, block.apty) != 0)
						{
							points[index].ahcn |= 5;
							// Magnitude bits are appended most significant first.
							points[index].ahcp = points[index].ahcp << 1 | 1;
							context = CodingTables.agzz[horizontalSign, verticalSign, 0];
							int signXor = CodingTables.agzz[horizontalSign, verticalSign, 1];
							if ((block.aptx.agrx((uint)context, block.apty) ^ signXor) != 0)
							{
								points[index].ahcn |= 128;
							}
						}
						// The bit-plane is counted whether or not the point became significant.
						// Flag 2 makes refinement and cleanup skip it in this plane.
						points[index].ahco++;
						points[index].ahcn |= 2;
					}
				}
			}
			// The next stripe starts four rows further down, i.e. 4 × stride points.
			stripeOffset += 4 << component.apwi;
		}
	}

	/// <summary>
	/// Refines only points that were already significant before this bit-plane and not coded by
	/// SignificancePass in it.
	/// </summary>
	private void RefinementPass(CodeBlock block, TileComponent component, int band, int resolutionIndex)
	{
		PointInfo[] points = block.aptt;
		int stride = (int)Math.Pow(2.0, component.apwi);
		int stripeOffset = 0;
		for (int row = block.aptn; row < block.apto; row += 4)
		{
			int offset = stripeOffset;
			for (int column = block.aptl; column < block.aptm; column++, offset++)
			{
				int index = offset;
				for (int k = 0; k < 4 && row + k < block.apto; k++, index += stride)
				{
					if ((points[index].ahcn & 1) == 0 || (points[index].ahcn & 2) != 0)
					{
						continue;
					}
					int context;
					if ((points[index].ahcn & 4) != 0)
					{
						int neighbours = 0;
						if (column > block.aptl)
						{
							neighbours += points[index - 1].ahcn & 1;
							if (row + k > block.aptn)
							{
								neighbours += points[index - stride - 1].ahcn & 1;
							}
							if (row + k < block.apto - 1)
							{
								neighbours += points[index + stride - 1].ahcn & 1;
							}
						}
						if (column < block.aptm - 1)
						{
							neighbours += points[index + 1].ahcn & 1;
							if (row + k > block.aptn)
							{
								neighbours += points[index - stride + 1].ahcn & 1;
							}
							if (row + k < block.apto - 1)
							{
								neighbours += points[index + stride + 1].ahcn & 1;
							}
						}
						if (row + k > block.aptn)
						{
							neighbours += points[index - stride].ahcn & 1;
						}
						if (row + k < block.apto - 1)
						{
							neighbours += points[index + stride].ahcn & 1;
						}
						// On a point's first refinement, context 15 is used if any of its eight
						// neighbours is significant, else 14. Later refinements use 16.
						context = ((neighbours != 0) ? 15 : 14);
					}
					else
					{
						context = 16;
					}
					points[index].ahcp = points[index].ahcp << 1 | block.aptx.agrx((uint)context, block.apty);
					points[index].ahco++;
					points[index].ahcn |= 2;
					// Clears flag 4, so later bit-planes use context 16.
					points[index].ahcn &= -5;
				}
			}
			stripeOffset += 4 << component.apwi;
		}
	}

	/// <summary>
	/// Codes every point that no earlier pass coded in this bit-plane, using run mode where
	/// possible. It also clears flag 2, ready for the next plane.
	/// </summary>
	private void CleanupPass(CodeBlock block, TileComponent component, int band, int resolutionIndex)
	{
		PointInfo[] points = block.aptt;
		int stride = (int)Math.Pow(2.0, component.apwi);
		int stripeOffset = 0;
		for (int row = block.aptn; row < block.apto; row += 4)
		{
			int offset = stripeOffset;
			for (int column = block.aptl; column < block.aptm; column++, offset++)
			{
				int k = 0;
				int index;
				// Run mode needs a full four-row column in which no point was coded yet, and no
				// significant point anywhere around the column. The neighbourhood covers the three
				// points above, the left and right columns, and the three points below, and
				// neighbours outside the block count as insignificant.
				bool runMode = row + 3 < block.apto
					&& (points[offset].ahcn & 2) == 0 && (points[offset + stride].ahcn & 2) == 0 && (points[offset + 2 * stride].ahcn & 2) == 0 && (points[offset + 3 * stride].ahcn & 2) == 0
					&& (column == block.aptl || row == block.aptn || (points[offset - stride - 1].ahcn & 1) == 0)
					&& (row == block.aptn || (points[offset - stride].ahcn & 1) == 0)
					&& (column == block.aptm - 1 || row == block.aptn || (points[offset - stride + 1].ahcn & 1) == 0)
					&& (column == block.aptl || ((points[offset - 1].ahcn & 1) == 0 && (points[offset + stride - 1].ahcn & 1) == 0 && (points[offset + 2 * stride - 1].ahcn & 1) == 0 && (points[offset + 3 * stride - 1].ahcn & 1) == 0))
					&& (column == block.aptm - 1 || ((points[offset + 1].ahcn & 1) == 0 && (points[offset + stride + 1].ahcn & 1) == 0 && (points[offset + 2 * stride + 1].ahcn & 1) == 0 && (points[offset + 3 * stride + 1].ahcn & 1) == 0))
					&& (column == block.aptl || row + 4 == block.apto || (points[offset + 4 * stride - 1].ahcn & 1) == 0)
					&& (row + 4 == block.apto || (points[offset + 4 * stride].ahcn & 1) == 0)
					&& (column == block.aptm - 1 || row + 4 == block.apto || (points[offset + 4 * stride + 1].ahcn & 1) == 0);
				if (runMode)
				{
					// A 0 from context 17 means all four points stay insignificant. A 1 is
					// followed by two bits from context 18 that give the position of the first
					// significant point, most significant bit first.
					if (block.aptx.agrx(17u, block.apty) != 0)
					{
						k = block.aptx.agrx(18u, block.apty);
						// Example: bits 1 then 0 give k=2. Points 0 and 1 just count the plane,
						// and point 2 becomes significant.
						k = k << 1 | block.aptx.agrx(18u, block.apty);
						index = offset;
						for (int skipped = 0; skipped < k; skipped++, index += stride)
						{
							points[index].ahco++;
						}
						points[index].ahcn |= 5;
						points[index].ahcp = points[index].ahcp << 1 | 1;
						points[index].ahco++;
						// Every neighbour is insignificant in run mode, so the neutral sign
						// indices (2, 2) are used.
						int context = CodingTables.agzz[2, 2, 0];
						int signXor = CodingTables.agzz[2, 2, 1];
						if ((block.aptx.agrx((uint)context, block.apty) ^ signXor) != 0)
						{
							points[index].ahcn |= 128;
						}
						// Moves past the point just coded, so the loop below continues with the
						// next row. When the run bit was 0, k is already 4 and the loop does not
						// run.
						k++;
					}
					else
					{
						index = offset;
						for (k = 0; k < 4; k++, index += stride)
						{
							points[index].ahco++;
						}
					}
				}
				// Starts at row k of the column; k << apwi equals k × stride.
				for (index = offset + (k << component.apwi); k < 4 && row + k < block.apto; k++, index += stride)
				{
					if ((points[index].ahcn & 2) != 0)
					{
						// This point was coded earlier in the plane and already counted it, so it
						// only has its flag cleared.
						points[index].ahcn &= -3;
						continue;
					}
					int horizontal = 0;
					int vertical = 0;
					int diagonal = 0;
					int horizontalSign = 2;
					int verticalSign = 2;
					if (column > block.aptl)
					{
						if ((points[index - 1].ahcn & 1) != 0)
						{
							horizontal++;
							horizontalSign += ((points[index - 1].ahcn & 0x80) != 0) ? (-1) : 1;
						}
						if (row + k > block.aptn)
						{
							diagonal += points[index - stride - 1].ahcn & 1;
						}
						if (row + k < block.apto - 1)
						{
							diagonal += points[index + stride - 1].ahcn & 1;
						}
					}
					if (column < block.aptm - 1)
					{
						if ((points[index + 1].ahcn & 1) != 0)
						{
							horizontal++;
							horizontalSign += ((points[index + 1].ahcn & 0x80) != 0) ? (-1) : 1;
						}
						if (row + k > block.aptn)
						{
							diagonal += points[index - stride + 1].ahcn & 1;
						}
						if (row + k < block.apto - 1)
						{
							diagonal += points[index + stride + 1].ahcn & 1;
						}
					}
					if (row + k > block.aptn && (points[index - stride].ahcn & 1) != 0)
					{
						vertical++;
						verticalSign += ((points[index - stride].ahcn & 0x80) != 0) ? (-1) : 1;
					}
					if (row + k < block.apto - 1 && (points[index + stride].ahcn & 1) != 0)
					{
						vertical++;
						verticalSign += ((points[index + stride].ahcn & 0x80) != 0) ? (-1) : 1;
					}
					int bitContext = CodingTables.agzy[horizontal, vertical, diagonal, (resolutionIndex == 0) ? 1 : band];
					// Unlike SignificancePass, cleanup decodes even when the context is 0.
					if (block.aptx.agrx((uint)bitContext, block.apty) != 0)
					{
						points[index].ahcn |= 5;
						points[index].ahcp = points[index].ahcp << 1 | 1;
						bitContext = CodingTables.agzz[horizontalSign, verticalSign, 0];
						int signXor = CodingTables.agzz[horizontalSign, verticalSign, 1];
						if ((block.aptx.agrx((uint)bitContext, block.apty) ^ signXor) != 0)
						{
							points[index].ahcn |= 128;
						}
					}
					points[index].ahco++;
				}
			}
			stripeOffset += 4 << component.apwi;
		}
	}

	/// <summary>
	/// The first header bit says whether the packet has data. An empty packet marks every block of
	/// this resolution level as not included, so DecodePacketBody skips them all.
	/// </summary>
	private bool ReadPacketHeader(Stream stream, Tile tile, ResolutionLevel level)
	{
		int present = 0;
		if (!BitSource.agyr(stream, 1, ref present))
		{
			return false;
		}
		if (present != 0)
		{
			if (!ReadCodeBlockHeaders(stream, tile, level))
			{
				return false;
			}
		}
		else
		{
			ClearInclusion(tile, level);
		}
		return true;
	}

	private void ClearInclusion(Tile tile, ResolutionLevel level)
	{
		for (int band = 0; band < ((tile.apwa == 0) ? 1 : 3); band++)
		{
			Subband subband = level.apuu[band];
			for (int row = 0; row < subband.apvl; row++)
			{
				for (int column = 0; column < subband.apvk; column++)
				{
					subband.apvp[row * subband.apvk + column].aptu = 0;
				}
			}
		}
	}

	private bool ReadCodeBlockHeaders(Stream stream, Tile tile, ResolutionLevel level)
	{
		for (int band = 0; band < ((tile.apwa == 0) ? 1 : 3); band++)
		{
			Subband subband = level.apuu[band];
			for (int row = 0; row < subband.apvl; row++)
			{
				for (int column = 0; column < subband.apvk; column++)
				{
					CodeBlock block = subband.apvp[row * subband.apvk + column];
					// Blocks with an empty extent are never included and read no bits.
					if (block.aptl >= block.aptm || block.aptn >= block.apto)
					{
						block.aptu = 0;
					}
					else
					{
						if (!ReadInclusion(stream, tile, subband, block, column, row))
						{
							return false;
						}
						if (block.aptu > 0 && !ReadBlockInfo(stream, tile, subband, block, column, row))
						{
							return false;
						}
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// A block already included earlier needs one bit. Otherwise the inclusion tag tree apvn is
	/// decoded from the root (level apvm) down to this block's leaf. Nodes are stored level by
	/// level, root first, and are located by halving row and column per level.
	/// </summary>
	private bool ReadInclusion(Stream stream, Tile tile, Subband subband, CodeBlock block, int column, int row)
	{
		int bit = 0;
		if (block.aptp)
		{
			if (!BitSource.agyr(stream, 1, ref bit))
			{
				return false;
			}
			block.aptu = bit;
			return true;
		}
		int value = 0;
		int levelOffset = 0;
		int level;
		for (level = subband.apvm; level >= 0; level--)
		{
			int levelWidth = ValueReader.ahoj(subband.apvk, level);
			int levelHeight = ValueReader.ahoj(subband.apvl, level);
			int node = levelOffset + (row >> level) * levelWidth + (column >> level);
			// A node that has not started takes its parent's value as a lower bound. Otherwise it
			// resumes from the value stored in an earlier packet.
			if (!subband.apvn[node].ahhd && subband.apvn[node].ahhe == 0)
			{
				subband.apvn[node].ahhe = value;
			}
			else
			{
				value = subband.apvn[node].ahhe;
			}
			// Each 0 bit raises the value and a 1 bit makes it final, and bits are read only while
			// the value does not exceed the current layer. With a one-node tree at layer 0, bit 1
			// gives inclusion, while bit 0 gives value 1 > 0, so the block is not included yet and
			// later layers resume from 1.
			while (!subband.apvn[node].ahhd && value <= tile.apwc)
			{
				if (!BitSource.agyr(stream, 1, ref bit))
				{
					return false;
				}
				if (bit == 1)
				{
					subband.apvn[node].ahhd = true;
				}
				else
				{
					value++;
				}
			}
			subband.apvn[node].ahhe = value;
			if (value > tile.apwc)
			{
				break;
			}
			levelOffset += levelWidth * levelHeight;
		}
		// Passing every level means the leaf's value is within the current layer, so the block is
		// included.
		block.aptu = (level < 0) ? 1 : 0;
		return true;
	}

	/// <summary>
	/// For a block included for the first time, it decodes the zero bit-plane tag tree apvo fully
	/// to the leaf, with no layer limit. It then reads the pass count and the byte length of the
	/// block's data.
	/// </summary>
	private bool ReadBlockInfo(Stream stream, Tile tile, Subband subband, CodeBlock block, int column, int row)
	{
		int bit = 0;
		if (!block.aptp)
		{
			int value = 0;
			int levelOffset = 0;
			for (int level = subband.apvm; level >= 0; level--)
			{
				int levelWidth = ValueReader.ahoj(subband.apvk, level);
				int levelHeight = ValueReader.ahoj(subband.apvl, level);
				int node = levelOffset + (row >> level) * levelWidth + (column >> level);
				if (!subband.apvo[node].ahhd && subband.apvo[node].ahhe == 0)
				{
					subband.apvo[node].ahhe = value;
				}
				else
				{
					value = subband.apvo[node].ahhe;
				}
				while (!subband.apvo[node].ahhd)
				{
					if (!BitSource.agyr(stream, 1, ref bit))
					{
						return false;
					}
					if (bit == 1)
					{
						subband.apvo[node].ahhd = true;
					}
					else
					{
						value++;
					}
				}
				subband.apvo[node].ahhe = value;
				levelOffset += levelWidth * levelHeight;
			}
			block.apts = value;
		}
		int passes = 0;
		if (!ReadPassCount(stream, ref passes))
		{
			return false;
		}
		block.aptv = passes;
		// Each leading 1 bit permanently adds one to aptq, which starts at 3, and a 0 ends the
		// run.
		while (true)
		{
			if (!BitSource.agyr(stream, 1, ref bit))
			{
				return false;
			}
			if (bit == 0)
			{
				break;
			}
			block.aptq++;
		}
		// The length field has aptq + floor(log2(passes)) bits. With aptq=3 and 5 passes, 5>>1=2
		// and 1 each add one, giving 5 bits. A single pass gives 3 bits.
		int lengthBits = block.aptq;
		int remainingPasses = block.aptv >> 1;
		while (remainingPasses != 0)
		{
			lengthBits++;
			remainingPasses >>= 1;
		}
		if (!BitSource.agyr(stream, lengthBits, ref bit))
		{
			return false;
		}
		block.aptw = bit;
		return true;
	}

	/// <summary>
	/// Variable-length pass count: 0 → 1; 10 → 2; 11 then two bits below 3 → 3–5; 1111 then five
	/// bits below 31 → 6–36; otherwise seven more bits → 37–164. Example: 1,1,11,00010 gives 6+2 =
	/// 8.
	/// </summary>
	private bool ReadPassCount(Stream stream, ref int count)
	{
		int value = 0;
		if (!BitSource.agyr(stream, 1, ref value))
		{
			return false;
		}
		if (value == 0)
		{
			count = 1;
			return true;
		}
		if (!BitSource.agyr(stream, 1, ref value))
		{
			return false;
		}
		if (value == 0)
		{
			count = 2;
			return true;
		}
		if (!BitSource.agyr(stream, 2, ref value))
		{
			return false;
		}
		if (value < 3)
		{
			count = 3 + value;
			return true;
		}
		if (!BitSource.agyr(stream, 5, ref value))
		{
			return false;
		}
		if (value < 31)
		{
			count = 6 + value;
			return true;
		}
		if (!BitSource.agyr(stream, 7, ref value))
		{
			return false;
		}
		count = 37 + value;
		return true;
	}

	/// <summary>
	/// The tile grid is row-major with apun columns. Tile bounds are the tile origin plus index ×
	/// tile size, clipped to the image area. With origin 0, size 256, image right edge 600 and
	/// column 2, x runs from 512 to 600.
	/// </summary>
	private bool SetUpTile(Stream stream, int tileIndex)
	{
		Tile tile = layout.apup[tileIndex];
		int tileRow = tileIndex / layout.apun;
		int tileColumn = tileIndex % layout.apun;
		tile.apvu = Math.Max(layout.apuk + tileColumn * layout.apui, layout.apug);
		tile.apvw = Math.Max(layout.apul + tileRow * layout.apuj, layout.apuh);
		tile.apvv = Math.Min(layout.apuk + (tileColumn + 1) * layout.apui, layout.apue);
		tile.apvx = Math.Min(layout.apul + (tileRow + 1) * layout.apuj, layout.apuf);
		// apvy ends up as the largest decomposition level count over all components, which
		// AdvanceProgression uses as the resolution limit.
		tile.apvy = 0;
		for (int component = 0; component < layout.apum; component++)
		{
			SetUpComponent(tile, component);
		}
		return true;
	}

	/// <summary>
	/// Converts the tile bounds to component sample bounds using the subsampling factors. It
	/// allocates one int per component sample and a scratch line for InverseTransform1D, then
	/// builds every resolution level.
	/// </summary>
	private void SetUpComponent(Tile tile, int index)
	{
		TileComponent component = tile.apvq[index];
		tile.apvy = Math.Max(tile.apvy, component.apwh);
		component.apwp = ValueReader.ahoi(tile.apvu, component.apwe);
		component.apwq = ValueReader.ahoi(tile.apvv, component.apwe);
		component.apwr = ValueReader.ahoi(tile.apvw, component.apwf);
		component.apws = ValueReader.ahoi(tile.apvx, component.apwf);
		component.apwt = new int[(component.apwq - component.apwp) * (component.apws - component.apwr)];
		// The +8 leaves room for up to four extension slots on each side of the longest row or
		// column.
		component.apwu = new int[Math.Max(component.apwq - component.apwp, component.apws - component.apwr) + 8];
		for (int level = 0; level <= component.apwh; level++)
		{
			SetUpResolution(component, level);
		}
	}

	/// <summary>
	/// Resolution 0 and resolution 1 both use a shift of apwh. Resolution n ≥ 1 uses apwh-n+1. With
	/// apwh=3 the shifts are 3, 3, 2, 1. apvb, apvc, apvd and apve hold the left, right, top and
	/// bottom bounds of each band.
	/// </summary>
	private void SetUpResolution(TileComponent component, int index)
	{
		Resolution resolution = component.apwo[index];
		int shift = (index == 0) ? component.apwh : (component.apwh - index + 1);
		resolution.apux = ValueReader.ahoj(component.apwp, shift);
		resolution.apuy = ValueReader.ahoj(component.apwq, shift);
		resolution.apuz = ValueReader.ahoj(component.apwr, shift);
		resolution.apva = ValueReader.ahoj(component.apws, shift);
		if (index == 0)
		{
			resolution.apvb[0] = resolution.apux;
			resolution.apvc[0] = resolution.apuy;
			resolution.apvd[0] = resolution.apuz;
			resolution.apve[0] = resolution.apva;
		}
		else
		{
			// Bands that are high-pass in a direction have their bounds shifted by half a step
			// first. Band 0 uses this in x, band 1 in y, and band 2 in both, matching the odd
			// positions DequantizeBand writes to.
			int half = (int)Math.Pow(2.0, shift - 1);
			int left = ValueReader.ahoj(component.apwp - half, shift);
			resolution.apvb[2] = left;
			resolution.apvb[0] = left;
			int right = ValueReader.ahoj(component.apwq - half, shift);
			resolution.apvc[2] = right;
			resolution.apvc[0] = right;
			resolution.apvd[0] = resolution.apuz;
			resolution.apve[0] = resolution.apva;
			resolution.apvb[1] = resolution.apux;
			resolution.apvc[1] = resolution.apuy;
			int top = ValueReader.ahoj(component.apwr - half, shift);
			resolution.apvd[2] = top;
			resolution.apvd[1] = top;
			int bottom = ValueReader.ahoj(component.apws - half, shift);
			resolution.apve[2] = bottom;
			resolution.apve[1] = bottom;
		}
		resolution.apvf = new ResolutionLevel();
		resolution.apvf.apuq = resolution.apux;
		resolution.apvf.apur = resolution.apuy;
		resolution.apvf.apus = resolution.apuz;
		resolution.apvf.aput = resolution.apva;
		SetUpSubbands(component, resolution, index);
	}

	/// <summary>
	/// Gives each band its bounds and the number of code-block columns (apvk) and rows (apvl)
	/// covering it. apvm is the tag tree height: the number of halvings needed to bring the larger
	/// grid side down to 1.
	/// </summary>
	private void SetUpSubbands(TileComponent component, Resolution resolution, int index)
	{
		int bandCount = (index == 0) ? 1 : 3;
		resolution.apvf.apuu = new Subband[bandCount];
		for (int band = 0; band < bandCount; band++)
		{
			Subband subband = (resolution.apvf.apuu[band] = new Subband());
			subband.apvg = resolution.apvb[band];
			subband.apvh = resolution.apvc[band];
			subband.apvi = resolution.apvd[band];
			subband.apvj = resolution.apve[band];
			subband.apvk = ValueReader.ahoj(subband.apvh, component.apwi) - ValueReader.ahok(subband.apvg, component.apwi);
			subband.apvl = ValueReader.ahoj(subband.apvj, component.apwj) - ValueReader.ahok(subband.apvi, component.apwj);
			int size = Math.Max(subband.apvk, subband.apvl);
			subband.apvm = 0;
			// Example: a side of 5 → 4 → 2 → 1 → 0 gives apvm=3, and a side of 1 gives 0, which is
			// a single-node tree.
			for (size--; size > 0; size >>= 1)
			{
				subband.apvm++;
			}
			CreateTagTrees(subband);
			CreateCodeBlocks(component, subband);
		}
	}

	/// <summary>
	/// Both trees share one layout: the node counts of all levels summed from root to leaves.
	/// ReadInclusion and ReadBlockInfo compute the same offsets.
	/// </summary>
	private void CreateTagTrees(Subband subband)
	{
		int count = 0;
		for (int level = subband.apvm; level >= 0; level--)
		{
			count += ValueReader.ahoj(subband.apvk, level) * ValueReader.ahoj(subband.apvl, level);
		}
		subband.apvn = new ResultInfo[count];
		subband.apvo = new ResultInfo[count];
		for (int i = 0; i < count; i++)
		{
			subband.apvn[i].ahhd = false;
			subband.apvo[i].ahhd = false;
			subband.apvn[i].ahhe = 0;
			subband.apvo[i].ahhe = 0;
		}
	}

	/// <summary>
	/// Each block is its grid cell clipped to the band. The point array is always sized for the
	/// full nominal block, so every block uses the same row pitch 2^apwi, which the passes and
	/// dequantizers rely on.
	/// </summary>
	private void CreateCodeBlocks(TileComponent component, Subband subband)
	{
		subband.apvp = new CodeBlock[subband.apvk * subband.apvl];
		for (int i = 0; i < subband.apvk * subband.apvl; i++)
		{
			subband.apvp[i] = new CodeBlock();
		}
		int firstColumn = ValueReader.ahok(subband.apvg, component.apwi);
		int firstRow = ValueReader.ahok(subband.apvi, component.apwj);
		CodeBlock[] blocks = subband.apvp;
		uint blockWidth = (uint)Math.Pow(2.0, component.apwi);
		uint blockHeight = (uint)Math.Pow(2.0, component.apwj);
		int index = 0;
		for (int row = 0; row < subband.apvl; row++)
		{
			for (int column = 0; column < subband.apvk; column++)
			{
				blocks[index].aptl = Math.Max(subband.apvg, (firstColumn + column) << component.apwi);
				blocks[index].aptm = (int)Math.Min((long)subband.apvh, blocks[index].aptl + blockWidth);
				blocks[index].aptn = Math.Max(subband.apvi, (firstRow + row) << component.apwj);
				blocks[index].apto = (int)Math.Min((long)subband.apvj, blocks[index].aptn + blockHeight);
				blocks[index].aptp = false;
				// aptq starts at 3 bits for the length field, and the first pass a block gets is a
				// cleanup pass.
				blocks[index].aptq = 3;
				blocks[index].aptr = ModeFlag.Cleanup;
				blocks[index].apts = 0;
				CreatePoints(blocks[index], blockWidth * blockHeight);
				index++;
			}
		}
	}

	private void CreatePoints(CodeBlock block, uint count)
	{
		block.aptt = new PointInfo[count];
		for (int i = 0; i < count; i++)
		{
			block.aptt[i].ahco = 0;
			block.aptt[i].ahcn = 0;
			block.aptt[i].ahcp = 0;
		}
	}

	/// <summary>
	/// The markers in the first group carry no body that needs reading here. The second group is
	/// parsed, and the third is skipped by its length. Any other marker fails the decode.
	/// </summary>
	private bool ReadMarkerSegment(Stream stream, int marker, int length)
	{
		switch (marker)
		{
		case 65359:
		case 65424:
		case 65426:
		case 65427:
		case 65497:
			break;
		case 65361:
			if (!ReadImageSize(stream))
			{
				return false;
			}
			break;
		case 65362:
			if (!ReadCodingStyle(stream))
			{
				return false;
			}
			break;
		case 65363:
			if (!ReadComponentCodingStyle(stream))
			{
				return false;
			}
			break;
		case 65372:
			if (!ReadQuantization(stream, length))
			{
				return false;
			}
			break;
		case 65373:
			if (!ReadComponentQuantization(stream, length))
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
		case 65380:
			SkipSegment(stream, length);
			break;
		default:
			return false;
		}
		return true;
	}

	private bool ReadImageSize(Stream stream)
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
		int componentCount = 0;
		// The component count comes last, because ReadComponentSizes reads one entry per component
		// right after it.
		if (!ValueReader.ahof(stream, ref capabilities) || !ValueReader.ahog(stream, ref width) || !ValueReader.ahog(stream, ref height) || !ValueReader.ahog(stream, ref offsetX) || !ValueReader.ahog(stream, ref offsetY) || !ValueReader.ahog(stream, ref tileWidth) || !ValueReader.ahog(stream, ref tileHeight) || !ValueReader.ahog(stream, ref tileOffsetX) || !ValueReader.ahog(stream, ref tileOffsetY) || !ValueReader.ahof(stream, ref componentCount))
		{
			return false;
		}
		layout.ahfj(width, height, offsetX, offsetY, tileWidth, tileHeight, tileOffsetX, tileOffsetY, componentCount);
		return ReadComponentSizes(stream);
	}

	/// <summary>
	/// ahfk allocates the tile array. Component values are parsed into tile 0 and cloned into every
	/// other tile, so each tile owns its own objects. Coding style and quantization readers index
	/// these tiles, so the size segment has to come first.
	/// </summary>
	private bool ReadComponentSizes(Stream stream)
	{
		layout.ahfk(layout.apun * layout.apuo);
		for (int component = 0; component < layout.apum; component++)
		{
			int depth = 0;
			int separationX = 0;
			int separationY = 0;
			if (!ValueReader.ahoe(stream, ref depth) || !ValueReader.ahoe(stream, ref separationX) || !ValueReader.ahoe(stream, ref separationY))
			{
				return false;
			}
			layout.apup[0].apvq[component].apwd = depth;
			layout.apup[0].apvq[component].apwe = separationX;
			layout.apup[0].apvq[component].apwf = separationY;
			// The depth byte carries a signed flag in bit 0x80 and depth minus one in its low
			// seven bits. 0x87 means signed 8-bit and 0x07 means unsigned 8-bit. The flag must be
			// taken before apwd is overwritten.
			layout.apup[0].apvq[component].apwv = (layout.apup[0].apvq[component].apwd & 0x80) != 0;
			layout.apup[0].apvq[component].apwd = (layout.apup[0].apvq[component].apwd & 0x7F) + 1;
			for (int tile = 1; tile < layout.apun * layout.apuo; tile++)
			{
				layout.apup[tile].apvq[component] = (TileComponent)layout.apup[0].apvq[component].Clone();
			}
		}
		return true;
	}

	private void SkipSegment(Stream stream, int length)
	{
		// The segment length includes its own two bytes, so the body is length-2 bytes.
		for (int i = 0; i < length - 2; i++)
		{
			stream.ReadByte();
		}
	}

	private bool ReadCodingStyle(Stream stream)
	{
		int style = 0;
		int progression = 0;
		int layers = 0;
		int multipleTransform = 0;
		int levels = 0;
		int blockWidthExponent = 0;
		int blockHeightExponent = 0;
		int blockStyle = 0;
		int transform = 0;
		if (!ValueReader.ahoe(stream, ref style) || !ValueReader.ahoe(stream, ref progression) || !ValueReader.ahof(stream, ref layers) || !ValueReader.ahoe(stream, ref multipleTransform) || !ValueReader.ahoe(stream, ref levels) || !ValueReader.ahoe(stream, ref blockWidthExponent) || !ValueReader.ahoe(stream, ref blockHeightExponent) || !ValueReader.ahoe(stream, ref blockStyle) || !ValueReader.ahoe(stream, ref transform))
		{
			return false;
		}
		// Code-block size exponents are stored minus two. A field value of 4 gives 2^6 = 64
		// samples.
		blockWidthExponent += 2;
		blockHeightExponent += 2;
		// Precinct sizes are read once, and each tile component gets its own clones, because
		// SetUpResolution later writes into them.
		Resolution[] resolutions = ReadPrecinctSizes(stream, style, levels);
		for (int tile = 0; tile < layout.apun * layout.apuo; tile++)
		{
			layout.apup[tile].apvr = progression;
			layout.apup[tile].apvs = layers;
			layout.apup[tile].apvt = multipleTransform;
			for (int component = 0; component < layout.apum; component++)
			{
				TileComponent target = layout.apup[tile].apvq[component];
				target.apwg = style;
				target.apwh = levels;
				target.apwi = blockWidthExponent;
				target.apwj = blockHeightExponent;
				target.apwk = blockStyle;
				target.apwl = transform;
				target.apwo = new Resolution[levels + 1];
				for (int level = 0; level < levels + 1; level++)
				{
					target.apwo[level] = (Resolution)resolutions[level].Clone();
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Bit 0 of style says whether one precinct byte follows per resolution, with the low nibble in
	/// apuv and the high nibble in apuw. Without it, both default to 15.
	/// </summary>
	private Resolution[] ReadPrecinctSizes(Stream stream, int style, int levels)
	{
		Resolution[] resolutions = new Resolution[levels + 1];
		for (int i = 0; i < resolutions.Length; i++)
		{
			resolutions[i] = new Resolution();
		}
		for (int level = 0; level <= levels; level++)
		{
			if ((style & 1) != 0)
			{
				int size = 0;
				ValueReader.ahoe(stream, ref size);
				resolutions[level].apuv = size & 0xF;
				resolutions[level].apuw = (size >> 4) & 0xF;
			}
			else
			{
				resolutions[level].apuv = resolutions[level].apuw = 15;
			}
		}
		return resolutions;
	}

	private bool ReadComponentCodingStyle(Stream stream)
	{
		int component = 0;
		int style = 0;
		int levels = 0;
		int blockWidthExponent = 0;
		int blockHeightExponent = 0;
		int blockStyle = 0;
		int transform = 0;
		// The component index takes one byte when there are at most 256 components, and two bytes
		// otherwise.
		if (layout.apum > 256)
		{
			if (!ValueReader.ahof(stream, ref component))
			{
				return false;
			}
		}
		else if (!ValueReader.ahoe(stream, ref component))
		{
			return false;
		}
		if (component >= layout.apum)
		{
			return false;
		}
		if (!ValueReader.ahoe(stream, ref style) || !ValueReader.ahoe(stream, ref levels) || !ValueReader.ahoe(stream, ref blockWidthExponent) || !ValueReader.ahoe(stream, ref blockHeightExponent) || !ValueReader.ahoe(stream, ref blockStyle) || !ValueReader.ahoe(stream, ref transform))
		{
			return false;
		}
		blockWidthExponent += 2;
		blockHeightExponent += 2;
		// Takes bit 0 from this segment and keeps the other style bits already stored for the
		// component. The new values apply to that component in every tile.
		style = (layout.apup[0].apvq[component].apwg & -2) | (style & 1);
		Resolution[] resolutions = ReadPrecinctSizes(stream, style, levels);
		for (int tile = 0; tile < layout.apun * layout.apuo; tile++)
		{
			TileComponent target = layout.apup[tile].apvq[component];
			target.apwg = style;
			target.apwh = levels;
			target.apwi = blockWidthExponent;
			target.apwj = blockHeightExponent;
			target.apwk = blockStyle;
			target.apwl = transform;
			target.apwo = new Resolution[levels + 1];
			for (int level = 0; level < levels + 1; level++)
			{
				target.apwo[level] = (Resolution)resolutions[level].Clone();
			}
		}
		return true;
	}

	/// <summary>
	/// length counts its own two bytes plus the style byte, so entries start after 3 bytes. Style 0
	/// has one-byte entries, style 1 one two-byte entry, and style 2 (length-3)/2 two-byte entries.
	/// Example: style 2 with length 19 gives 8 entries.
	/// </summary>
	private bool ReadQuantization(Stream stream, int length)
	{
		int quantizationStyle = 0;
		if (length < 3)
		{
			return false;
		}
		ValueReader.ahoe(stream, ref quantizationStyle);
		int[] values;
		switch (quantizationStyle & 0x1F)
		{
		case 0:
			values = new int[length - 3];
			for (int i = 0; i < values.Length; i++)
			{
				ValueReader.ahoe(stream, ref values[i]);
			}
			break;
		case 1:
			values = new int[1];
			ValueReader.ahof(stream, ref values[0]);
			break;
		case 2:
			values = new int[(length - 3) / 2];
			for (int i = 0; i < values.Length; i++)
			{
				ValueReader.ahof(stream, ref values[i]);
			}
			break;
		default:
			return false;
		}
		for (int tile = 0; tile < layout.apun * layout.apuo; tile++)
		{
			for (int component = 0; component < layout.apum; component++)
			{
				// The same array is assigned to every tile and component, not copied.
				layout.apup[tile].apvq[component].apwm = values;
				layout.apup[tile].apvq[component].apwn = quantizationStyle;
			}
		}
		return true;
	}

	private bool ReadComponentQuantization(Stream stream, int length)
	{
		int component = 0;
		int quantizationStyle = 0;
		if (layout.apum > 256)
		{
			if (!ValueReader.ahof(stream, ref component))
			{
				return false;
			}
		}
		else if (!ValueReader.ahoe(stream, ref component))
		{
			return false;
		}
		if (component >= layout.apum)
		{
			return false;
		}
		// The fixed part is 4 or 5 bytes: the two length bytes, a one- or two-byte component
		// index, and the style byte.
		if (length < ((layout.apum > 256) ? 5 : 4))
		{
			return false;
		}
		ValueReader.ahoe(stream, ref quantizationStyle);
		int[] values;
		switch (quantizationStyle & 0x1F)
		{
		case 0:
			values = new int[length - ((layout.apum > 256) ? 5 : 4)];
			for (int i = 0; i < values.Length; i++)
			{
				ValueReader.ahoe(stream, ref values[i]);
			}
			break;
		case 1:
			values = new int[1];
			ValueReader.ahof(stream, ref values[0]);
			break;
		case 2:
			values = new int[(length - ((layout.apum > 256) ? 5 : 4)) / 2];
			for (int i = 0; i < values.Length; i++)
			{
				ValueReader.ahof(stream, ref values[i]);
			}
			break;
		default:
			return false;
		}
		for (int tile = 0; tile < layout.apun * layout.apuo; tile++)
		{
			layout.apup[tile].apvq[component].apwm = values;
			layout.apup[tile].apvq[component].apwn = quantizationStyle;
		}
		return true;
	}

	/// <summary>
	/// Markers in the 65328–65343 range, and 65359, 65426, 65427 and 65497, have no length field
	/// and report length 0. All other markers read their length next.
	/// </summary>
	private bool ReadMarker(Stream stream, ref int marker, ref int length)
	{
		ValueReader.ahof(stream, ref marker);
		if ((marker >= 65328 && marker <= 65343) || marker == 65359 || marker == 65426 || marker == 65427 || marker == 65497)
		{
			length = 0;
			return true;
		}
		return ValueReader.ahof(stream, ref length);
	}
}
