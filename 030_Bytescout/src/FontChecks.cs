/*
 * Runs self-checks on a native text-shaping layer: each public check takes a test string or font
 * name from ResourceKeys, passes it through wrapper methods and compares the results with fixed
 * expectations, returning false at the first mismatch. The wrappers form a pipeline: ReadFontNames
 * splits text into items plus a trailing end entry, BuildGlyphRuns turns each item into glyphs,
 * ShapeGlyphRuns computes advances and offsets, ComputeRunAdvances justifies them and
 * DrawTextToBitmap draws them into a saved image, and RenderTextImage calls them in that order.
 * The font-dependent wrappers (glyph lookup, shaping, placement and metrics) share one retry
 * pattern. The first call passes no device context, and a pending result makes the wrapper create
 * a memory DC with the font selected and call again. Failures surface as a false return, often
 * with an exception message written to the console.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

internal class FontChecks
{
	/// <summary>
	/// Result codes compared against native return values: ErrorPending triggers the DC-creation
	/// retry, ErrorOutOfMemory the buffer growth, and ErrorScriptNotInFont the script fallback in
	/// ShapeRun.
	/// </summary>
	private const uint ErrorPending = 0x8000000A;
	private const uint ErrorInvalidHandle = 0x80070006;
	private const uint ErrorOutOfMemory = 0x8007000E;
	private const uint ErrorScriptNotInFont = 0x80040200;
	/// <summary>
	/// Non-zero non-error code: ValidateTextEncoding does not log it but still returns false, while
	/// CheckTextGlyphs treats it as a failure.
	/// </summary>
	private const uint ResultFalse = 1;

	/// <summary>
	/// Passes only if the first resource string makes ValidateTextEncoding return false (native
	/// result non-zero) and the second makes it return true (result zero).
	/// </summary>
	public static bool CheckStringPair()
	{
		string test = ResourceKeys.GetString("", 62158);
		if (ValidateTextEncoding(test))
		{
			return false;
		}
		test = ResourceKeys.GetString("", 63617);
		if (!ValidateTextEncoding(test))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Succeeds when the native table list can be read and marshalled; the records themselves are
	/// discarded.
	/// </summary>
	public static bool CanReadTables()
	{
		FontNative.TableRecord[] tables;
		if (!ReadFontTables(out tables))
		{
			return false;
		}
		return true;
	}

	public static bool LayoutTableIsValid()
	{
		string test = ResourceKeys.GetString("", 60876);
		FontNative.GlyphInfo[] items;
		if (!ReadFontNames(test, out items, false))
		{
			return false;
		}
		// Expects three items plus the end entry: runs start at characters 0, 6 and 14 with only
		// the middle one right-to-left, and the end entry at 15 gives run lengths 6, 8 and 1.
		if (items.Length != 4) return false;
		if (items[0].CharPosition != 0 || items[0].Analysis.IsRightToLeft) return false;
		if (items[1].CharPosition != 6 || !items[1].Analysis.IsRightToLeft) return false;
		if (items[2].CharPosition != 14 || items[2].Analysis.IsRightToLeft) return false;
		if (items[3].CharPosition != 15 || items[3].Analysis.IsRightToLeft) return false;
		FontNative.TableRecord[] tables;
		if (!ReadFontTables(out tables)) return false;
		return true;
	}

	public static bool ValidateGlyphOrder()
	{
		string test = ResourceKeys.GetString("", 61795);
		FontNative.GlyphInfo[] items;
		if (!ReadFontNames(test, out items, false))
		{
			return false;
		}
		int[] visualToLogical;
		int[] logicalToVisual;
		if (!ComputeGlyphOrder(test, items, out visualToLogical, out logicalToVisual)) return false;
		// Five entries are four runs plus the end entry, which ComputeGlyphOrder maps to itself;
		// the expected order swaps runs 1 and 2 in both directions and leaves the rest in place.
		int[] visualToLogicalExpected = new int[5] { 0, 2, 1, 3, 4 };
		int[] logicalToVisualExpected = new int[5] { 0, 2, 1, 3, 4 };
		// The loop runs over items.Length entries, so the check relies on the string itemizing
		// into exactly five entries.
		for (int i = 0; i < items.Length; i++)
		{
			if (visualToLogical[i] != visualToLogicalExpected[i]) return false;
			if (logicalToVisual[i] != logicalToVisualExpected[i]) return false;
		}
		return true;
	}

	public static bool CanQueryFontMetrics()
	{
		// Succeeds when metrics can be read for the named font at 16 points; the values are not
		// inspected.
		Font font = new Font(ResourceKeys.GetString("", 62753), 16f);
		FontNative.FontMetrics fontParams;
		if (!TryGetFontMetrics(font, out fontParams))
		{
			return false;
		}
		return true;
	}

	public static bool IsFontNameSupported()
	{
		Font font = new Font(ResourceKeys.GetString("", 62355), 16f);
		FontNative.FontMetrics fontParams;
		if (!TryGetFontMetrics(font, out fontParams))
		{
			return false;
		}
		// Metrics are read first only to be passed along; CheckTextGlyphs succeeds only when the
		// glyph lookup returns zero.
		string test = ResourceKeys.GetString("", 63637);
		if (!CheckTextGlyphs(test, font, fontParams))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Checks only that itemization and glyph generation succeed; placement and drawing are not
	/// run.
	/// </summary>
	public static bool CanBuildFontLayout()
	{
		string test = ResourceKeys.GetString("", 62600);
		FontNative.GlyphInfo[] items;
		if (!ReadFontNames(test, out items, false))
		{
			return false;
		}
		Font font = new Font(ResourceKeys.GetString("", 60837), 16f);
		List<ushort[]> runsGlyphs;
		List<int> runsGlyphCounts;
		List<FontNative.GlyphPosition[]> runsAttributes;
		if (!BuildGlyphRuns(test, font, items, out runsGlyphs, out runsGlyphCounts, out runsAttributes))
		{
			return false;
		}
		return true;
	}

	public static bool RenderTextImage(string outputPath)
	{
		string test = ResourceKeys.GetString("", 63381);
		FontNative.GlyphInfo[] items;
		// Itemizes with a right-to-left base level, unlike the other checks.
		if (!ReadFontNames(test, out items, true))
		{
			return false;
		}
		Font font = new Font(ResourceKeys.GetString("", 62588), 16f, FontStyle.Italic);
		List<ushort[]> runsGlyphs;
		List<int> runsGlyphCounts;
		List<FontNative.GlyphPosition[]> runsAttributes;
		if (!BuildGlyphRuns(test, font, items, out runsGlyphs, out runsGlyphCounts, out runsAttributes)) return false;
		List<int[]> runsAdvances;
		List<FontNative.RunLayout[]> runsOffsets;
		List<FontNative.RenderOptions> runsWidths;
		// Placement writes each run's updated analysis back into items, so the analyses collected
		// below carry the logical-order flag that PlaceRun sets.
		if (!ShapeGlyphRuns(font, items, runsGlyphs, runsGlyphCounts, runsAttributes, out runsAdvances, out runsOffsets, out runsWidths)) return false;
		FontNative.FontMetrics fontParams;
		if (!TryGetFontMetrics(font, out fontParams)) return false;
		List<int> runsTargetWidths = new List<int>(runsAttributes.Count);
		List<int> runsMinKashidas = new List<int>(runsAttributes.Count);
		// Every run gets a target width of 10 and the font's kashida width as its minimum kashida.
		for (int i = 0; i < runsAttributes.Count; i++)
		{
			runsTargetWidths.Add(10);
			runsMinKashidas.Add(fontParams.KashidaWidth);
		}
		List<int[]> runsJustified;
		if (!ComputeRunAdvances(runsAttributes, runsAdvances, runsGlyphCounts, runsTargetWidths, runsMinKashidas, out runsJustified)) return false;
		FontNative.CharMapEntry[] charEntries;
		// Breaks the whole string using only the first item's analysis; the resulting entries are
		// not used afterwards.
		if (!BuildCharMap(test, test.Length, items[0].Analysis, out charEntries)) return false;
		List<int> runsX = new List<int>();
		List<int> runsY = new List<int>();
		int runX = 30;
		int runY = 30;
		// All runs get the same origin (30, 30).
		for (int i = 0; i < runsAttributes.Count; i++)
		{
			runsX.Add(runX);
			runsY.Add(runY);
		}
		List<FontNative.ShapeSettings> runsAnalyses = new List<FontNative.ShapeSettings>();
		// Stops before the end entry so that runsAnalyses lines up index for index with the
		// per-run lists.
		for (int i = 0; i < items.Length - 1; i++)
		{
			runsAnalyses.Add(items[i].Analysis);
		}
		GdiNative.RectStruct clipRect = default(GdiNative.RectStruct);
		if (!DrawTextToBitmap(outputPath, font, runsX, runsY, 0u, clipRect, runsAnalyses, null, 0, runsGlyphs, runsGlyphCounts, runsAdvances, runsJustified, runsOffsets))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Looks up a glyph index per character using the retry pattern. ErrorPending creates a memory
	/// DC with the font selected and loops, while an invalid handle or ResultFalse logs and stops.
	/// Any other non-zero code stops the loop without a message and yields false. The HFONT made
	/// here is deleted before returning, and fontParams is not read.
	/// </summary>
	public static bool CheckTextGlyphs(string test, Font font, FontNative.FontMetrics fontParams)
	{
		if (font == null)
		{
			return false;
		}
		uint errorCode = 0;
		IntPtr hFont = font.ToHfont();
		IntPtr cache = IntPtr.Zero;
		IntPtr hScreenDc = IntPtr.Zero;
		IntPtr hDc = IntPtr.Zero;
		IntPtr hOldFont = IntPtr.Zero;
		// One glyph slot per UTF-16 unit of test.
		ushort[] glyphIdxs = new ushort[test.Length];
		// Caps the retries; each pass that does not break consumes one.
		int tryErrorDecrease = 1000;
		while (tryErrorDecrease > 0)
		{
			try
			{
				errorCode = 0;
				// cache is passed by ref so any value the call stores in it carries into the
				// retry.
				errorCode = FontNative.GetCMap(hDc, ref cache, test, test.Length, 0u, glyphIdxs);
				if (errorCode != 0)
				{
					if (errorCode == ErrorPending) throw new ArgumentException();
					if (errorCode == ErrorInvalidHandle) throw new Exception();
					if (errorCode == ResultFalse) throw new Exception();
				}
				break;
			}
			catch (ArgumentException)
			{
				// Builds a memory DC compatible with the screen and selects the font into it,
				// keeping the previous font so it can be restored after the loop.
				hScreenDc = GdiNative.GetDC(IntPtr.Zero);
				hDc = GdiNative.CreateCompatibleDC(hScreenDc);
				hOldFont = GdiNative.SelectObject(hDc, hFont);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				break;
			}
			tryErrorDecrease--;
		}
		// Restores the original font before releasing the DCs, then deletes the HFONT created by
		// ToHfont.
		if (hOldFont != IntPtr.Zero) GdiNative.SelectObject(hDc, hOldFont);
		GdiNative.ReleaseDC(IntPtr.Zero, hDc);
		GdiNative.ReleaseDC(IntPtr.Zero, hScreenDc);
		GdiNative.DeleteObject(hFont);
		return errorCode == 0;
	}

	/// <summary>
	/// The native call yields a pointer to an array of pointers and a count; the pointers are
	/// copied out, then each one is marshalled into a TableRecord. On a non-zero code tables stays
	/// null and the result is false.
	/// </summary>
	public static bool ReadFontTables(out FontNative.TableRecord[] tables)
	{
		tables = null;
		uint errorCode = 0;
		try
		{
			IntPtr tablesPtr = IntPtr.Zero;
			int tablesCount = 0;
			errorCode = 0;
			errorCode = FontNative.GetProperties(ref tablesPtr, ref tablesCount);
			if (errorCode != 0)
			{
				throw new Exception();
			}
			IntPtr[] tablePtrs = new IntPtr[tablesCount];
			Marshal.Copy(tablesPtr, tablePtrs, 0, tablesCount);
			tables = new FontNative.TableRecord[tablesCount];
			for (int i = 0; i < tablesCount; i++)
			{
				FontNative.TableRecord table = (FontNative.TableRecord)Marshal.PtrToStructure(tablePtrs[i], typeof(FontNative.TableRecord));
				tables[i] = table;
			}
		}
		catch (Exception ex)
		{
			Console.WriteLine(ex.Message);
		}
		return errorCode == 0;
	}

	/// <summary>
	/// Returns true only for a native result of zero. ResultFalse is neither logged nor accepted,
	/// and any other code is logged through the thrown exception's message.
	/// </summary>
	public static bool ValidateTextEncoding(string test)
	{
		uint errorCode = 0;
		try
		{
			errorCode = 0;
			errorCode = FontNative.IsComplex(test, test.Length, 1u);
			if (errorCode != 0 && errorCode != ResultFalse)
			{
				throw new Exception();
			}
		}
		catch (Exception ex)
		{
			Console.WriteLine(ex.Message);
		}
		return errorCode == 0;
	}

	/// <summary>
	/// Shapes each run between consecutive item positions, with one HFONT and one cache shared
	/// across all runs, and deletes the HFONT at the end. A failed run is left out of all three
	/// lists and the returned flag is the last run's result, so callers that index the lists by
	/// item number need every run to succeed.
	/// </summary>
	public static bool BuildGlyphRuns(string test, Font font, FontNative.GlyphInfo[] items, out List<ushort[]> runsGlyphs, out List<int> runsGlyphCounts, out List<FontNative.GlyphPosition[]> runsAttributes)
	{
		runsGlyphs = new List<ushort[]>();
		runsGlyphCounts = new List<int>();
		runsAttributes = new List<FontNative.GlyphPosition[]>();
		if (font == null)
		{
			return false;
		}
		bool result = false;
		IntPtr hFont = font.ToHfont();
		IntPtr cache = IntPtr.Zero;
		for (int i = 0; i < items.Length - 1; i++)
		{
			// Example: items at 0 and 6 give a run over characters 0 to 5, length 6.
			int runLength = items[i + 1].CharPosition - items[i].CharPosition;
			string runText = test.Substring(items[i].CharPosition, runLength);
			ushort[] glyphs;
			ushort[] clusters;
			FontNative.GlyphPosition[] attributes;
			result = ShapeRun(runText, runLength, ref hFont, ref cache, items[i].Analysis, out glyphs, out clusters, out attributes);
			if (result)
			{
				runsGlyphs.Add(glyphs);
				runsGlyphCounts.Add(glyphs.Length);
				runsAttributes.Add(attributes);
			}
		}
		GdiNative.DeleteObject(hFont);
		return result;
	}

	/// <summary>
	/// Shapes one run into glyphs, clusters and attributes, retrying up to 1000 times. A pending
	/// result creates a DC, out-of-memory doubles the glyph buffers, and a script missing from the
	/// font clears Script to zero before shaping again. On success the glyph and attribute arrays
	/// are trimmed to the count the call reported.
	/// </summary>
	private static bool ShapeRun(string runText, int runLength, ref IntPtr hFont, ref IntPtr cache, FontNative.ShapeSettings analysis, out ushort[] glyphs, out ushort[] clusters, out FontNative.GlyphPosition[] attributes)
	{
		// Starts with glyph capacity of 1.5 times the run length plus 16; a 6-character run gets
		// 6*3/2+16 = 25 slots.
		int maxGlyphs = runLength * 3 / 2 + 16;
		glyphs = new ushort[maxGlyphs];
		attributes = new FontNative.GlyphPosition[maxGlyphs];
		clusters = new ushort[runLength];
		IntPtr hScreenDc = IntPtr.Zero;
		IntPtr hDc = IntPtr.Zero;
		IntPtr hOldFont = IntPtr.Zero;
		uint errorCode = 0;
		int tryErrorDecrease = 1000;
		while (tryErrorDecrease > 0)
		{
			try
			{
				int glyphCount = 0;
				errorCode = 0;
				errorCode = FontNative.Shape(hDc, ref cache, runText, runLength, maxGlyphs, ref analysis, glyphs, clusters, attributes, ref glyphCount);
				if (errorCode == ErrorScriptNotInFont)
				{
					// analysis is a by-value copy, so this fallback affects only this call and not
					// the caller's item.
					analysis.Script = 0;
				}
				else
				{
					if (errorCode != 0)
					{
						if (errorCode == ErrorPending) throw new ArgumentException();
						if (errorCode == ErrorOutOfMemory) throw new OutOfMemoryException();
						throw new Exception();
					}
					ushort[] trimmedGlyphs = new ushort[glyphCount];
					Array.Copy(glyphs, trimmedGlyphs, glyphCount);
					glyphs = trimmedGlyphs;
					// Clusters hold one entry per character, so they are copied at runLength
					// rather than at the glyph count.
					ushort[] trimmedClusters = new ushort[runLength];
					Array.Copy(clusters, trimmedClusters, runLength);
					clusters = trimmedClusters;
					FontNative.GlyphPosition[] trimmedAttributes = new FontNative.GlyphPosition[glyphCount];
					Array.Copy(attributes, trimmedAttributes, glyphCount);
					attributes = trimmedAttributes;
					break;
				}
			}
			catch (ArgumentException)
			{
				hScreenDc = GdiNative.GetDC(IntPtr.Zero);
				hDc = GdiNative.CreateCompatibleDC(hScreenDc);
				hOldFont = GdiNative.SelectObject(hDc, hFont);
			}
			catch (OutOfMemoryException)
			{
				// For example, 25 slots become 50; clusters keep their size because they depend on
				// characters, not glyphs.
				maxGlyphs = glyphs.Length * 2;
				glyphs = new ushort[maxGlyphs];
				attributes = new FontNative.GlyphPosition[maxGlyphs];
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				break;
			}
			tryErrorDecrease--;
		}
		// Restores the font and releases the DCs; the HFONT belongs to the caller and is not
		// deleted here.
		if (hOldFont != IntPtr.Zero) GdiNative.SelectObject(hDc, hOldFont);
		GdiNative.ReleaseDC(IntPtr.Zero, hDc);
		GdiNative.ReleaseDC(IntPtr.Zero, hScreenDc);
		return errorCode == 0;
	}

	/// <summary>
	/// Places each run's glyphs with a shared HFONT and cache, indexing the glyph lists by item
	/// number, and writes the analysis that PlaceRun updates back into items. As in BuildGlyphRuns,
	/// failed runs are skipped and only the last run's result is returned.
	/// </summary>
	public static bool ShapeGlyphRuns(Font font, FontNative.GlyphInfo[] items, List<ushort[]> runsGlyphs, List<int> runsGlyphCounts, List<FontNative.GlyphPosition[]> runsAttributes, out List<int[]> runsAdvances, out List<FontNative.RunLayout[]> runsOffsets, out List<FontNative.RenderOptions> runsWidths)
	{
		runsAdvances = new List<int[]>();
		runsOffsets = new List<FontNative.RunLayout[]>();
		runsWidths = new List<FontNative.RenderOptions>();
		if (font == null)
		{
			return false;
		}
		bool result = false;
		IntPtr hFont = font.ToHfont();
		IntPtr cache = IntPtr.Zero;
		for (int i = 0; i < items.Length - 1; i++)
		{
			int[] advances;
			FontNative.RunLayout[] offsets;
			FontNative.RenderOptions widths;
			FontNative.ShapeSettings analysis = items[i].Analysis;
			result = PlaceRun(ref hFont, ref cache, runsGlyphs[i], runsGlyphCounts[i], runsAttributes[i], ref analysis, out advances, out offsets, out widths);
			if (result)
			{
				items[i].Analysis = analysis;
				runsAdvances.Add(advances);
				runsOffsets.Add(offsets);
				runsWidths.Add(widths);
			}
		}
		GdiNative.DeleteObject(hFont);
		return result;
	}

	private static bool PlaceRun(ref IntPtr hFont, ref IntPtr cache, ushort[] glyphs, int glyphCount, FontNative.GlyphPosition[] attributes, ref FontNative.ShapeSettings analysis, out int[] advances, out FontNative.RunLayout[] offsets, out FontNative.RenderOptions widths)
	{
		// Sets logical order on the caller's analysis before placement; because analysis is by
		// ref, the flag reaches items and later the drawing step.
		analysis.LogicalOrder = true;
		advances = new int[glyphCount];
		offsets = new FontNative.RunLayout[glyphCount];
		widths = default(FontNative.RenderOptions);
		IntPtr hScreenDc = IntPtr.Zero;
		IntPtr hDc = IntPtr.Zero;
		IntPtr hOldFont = IntPtr.Zero;
		uint errorCode = 0;
		int tryErrorDecrease = 1000;
		while (tryErrorDecrease > 0)
		{
			try
			{
				errorCode = 0;
				// Fills one advance and one offset per glyph, plus the run-wide widths structure.
				errorCode = FontNative.Place(hDc, ref cache, glyphs, glyphCount, attributes, ref analysis, advances, offsets, ref widths);
				if (errorCode != 0)
				{
					if (errorCode == ErrorPending) throw new ArgumentException();
					throw new Exception();
				}
				break;
			}
			catch (ArgumentException)
			{
				hScreenDc = GdiNative.GetDC(IntPtr.Zero);
				hDc = GdiNative.CreateCompatibleDC(hScreenDc);
				hOldFont = GdiNative.SelectObject(hDc, hFont);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				break;
			}
			tryErrorDecrease--;
		}
		if (hOldFont != IntPtr.Zero) GdiNative.SelectObject(hDc, hOldFont);
		GdiNative.ReleaseDC(IntPtr.Zero, hDc);
		GdiNative.ReleaseDC(IntPtr.Zero, hScreenDc);
		return errorCode == 0;
	}

	/// <summary>
	/// Justifies each run with its own target width and minimum kashida. All five lists must share
	/// index order and hold at least runsAttributes.Count entries, and the returned flag is the
	/// last run's result.
	/// </summary>
	public static bool ComputeRunAdvances(List<FontNative.GlyphPosition[]> runsAttributes, List<int[]> runsAdvances, List<int> runsGlyphCounts, List<int> runsTargetWidths, List<int> runsMinKashidas, out List<int[]> runsJustified)
	{
		runsJustified = new List<int[]>();
		bool result = false;
		for (int i = 0; i < runsAttributes.Count; i++)
		{
			int[] justified;
			result = ComputeRunAdvance(runsAttributes[i], runsAdvances[i], runsGlyphCounts[i], runsTargetWidths[i], runsMinKashidas[i], out justified);
			if (result)
			{
				runsJustified.Add(justified);
			}
		}
		return result;
	}

	/// <summary>
	/// Writes one justified advance per glyph; an exception from the native call is swallowed
	/// without a message.
	/// </summary>
	private static bool ComputeRunAdvance(FontNative.GlyphPosition[] attributes, int[] advances, int glyphCount, int targetWidth, int minKashida, out int[] justified)
	{
		justified = new int[glyphCount];
		uint errorCode = 0;
		try
		{
			errorCode = 0;
			errorCode = FontNative.Justify(attributes, advances, glyphCount, targetWidth, minKashida, justified);
		}
		catch (Exception)
		{
		}
		return errorCode == 0;
	}

	/// <summary>
	/// Fills one entry per character for the first length characters; on a non-zero code the array
	/// becomes null, so callers must check the return value before using it.
	/// </summary>
	public static bool BuildCharMap(string test, int length, FontNative.ShapeSettings analysis, out FontNative.CharMapEntry[] charEntries)
	{
		charEntries = new FontNative.CharMapEntry[length];
		uint errorCode = 0;
		try
		{
			errorCode = 0;
			errorCode = FontNative.Break(test, length, analysis, charEntries);
			if (errorCode != 0)
			{
				charEntries = null;
			}
		}
		catch (Exception ex)
		{
			Console.WriteLine(ex.Message);
		}
		return errorCode == 0;
	}

	/// <summary>
	/// Draws onto a 500 by 400 bitmap. The font is selected into the bitmap's HDC, a caption is
	/// drawn in black on yellow across the full bounds, and then each run is drawn. The image is
	/// saved after the HDC is released. The clipRect argument is replaced by the bitmap bounds, and
	/// the return value is the last run's result.
	/// </summary>
	public static bool DrawTextToBitmap(string outputPath, Font font, List<int> runsX, List<int> runsY, uint options, GdiNative.RectStruct clipRect, List<FontNative.ShapeSettings> runsAnalyses, string reserved, int reservedLength, List<ushort[]> runsGlyphs, List<int> runsGlyphCounts, List<int[]> runsAdvances, List<int[]> runsJustified, List<FontNative.RunLayout[]> runsOffsets)
	{
		bool result = false;
		int bitmapWidth = 500;
		int bitmapHeight = 400;
		Rectangle bounds = new Rectangle(0, 0, bitmapWidth, bitmapHeight);
		clipRect = new GdiNative.RectStruct(bounds);
		Bitmap bitmap = null;
		Graphics graphics = null;
		IntPtr hDc = IntPtr.Zero;
		CreateCanvas(font, ref bitmap, bitmapWidth, bitmapHeight, ref graphics);
		hDc = graphics.GetHdc();
		IntPtr hFont = font.ToHfont();
		IntPtr hOldFont = IntPtr.Zero;
		hOldFont = GdiNative.SelectObject(hDc, hFont);
		GdiNative.SetTextColor(hDc, ColorTranslator.ToWin32(Color.Black));
		GdiNative.SetBkColor(hDc, ColorTranslator.ToWin32(Color.Yellow));
		string caption = ResourceKeys.GetString("", 60445);
		GdiNative.RectStruct captionRect = new GdiNative.RectStruct(bounds);
		int captionFormat = 37;
		GdiNative.DrawText(hDc, caption, caption.Length, ref captionRect, captionFormat);
		IntPtr cache = IntPtr.Zero;
		// Loops over runsAnalyses, so every other list must have at least that many entries; cache
		// starts at zero and is passed by value to each run.
		for (int i = 0; i < runsAnalyses.Count; i++)
		{
			result = DrawRun(hDc, cache, runsX[i], runsY[i], options, clipRect, runsAnalyses[i], reserved, reservedLength, runsGlyphs[i], runsGlyphCounts[i], runsAdvances[i], runsJustified[i], runsOffsets[i]);
		}
		if (hOldFont != IntPtr.Zero) GdiNative.SelectObject(hDc, hOldFont);
		GdiNative.DeleteObject(hFont);
		// The HDC must be released before GDI+ uses graphics or the bitmap again, which is why
		// this comes before SaveBitmap.
		graphics.ReleaseHdc(hDc);
		SaveBitmap(bitmap, graphics, outputPath);
		return result;
	}

	/// <summary>
	/// Creates the bitmap and its Graphics and paints the whole area with the background brush.
	/// </summary>
	private static void CreateCanvas(Font font, ref Bitmap bitmap, int width, int height, ref Graphics graphics)
	{
		Rectangle area = new Rectangle(0, 0, width, height);
		bitmap = new Bitmap(width, height);
		graphics = Graphics.FromImage(bitmap);
		graphics.FillRectangle(new SolidBrush(Color.MediumSeaGreen), area);
	}

	/// <summary>
	/// The saved file name is outputPath followed by a resource string.
	/// </summary>
	private static void SaveBitmap(Bitmap bitmap, Graphics graphics, string outputPath)
	{
		bitmap.Save(outputPath + ResourceKeys.GetString("", 62568));
	}

	/// <summary>
	/// Issues the native text-out for one run with its glyphs, advances, justified advances and
	/// offsets; the call passes zero coordinates and a null clip, so x, y, options, clipRect and
	/// reserved do not reach it.
	/// </summary>
	private static bool DrawRun(IntPtr hDc, IntPtr cache, int x, int y, uint options, GdiNative.RectStruct clipRect, FontNative.ShapeSettings analysis, string reserved, int reservedLength, ushort[] glyphs, int glyphCount, int[] advances, int[] justified, FontNative.RunLayout[] offsets)
	{
		uint errorCode = 0;
		try
		{
			errorCode = 0;
			errorCode = FontNative.TextOut(hDc, ref cache, 0, 0, 0u, null, analysis, IntPtr.Zero, 0, glyphs, glyphCount, advances, justified, offsets);
		}
		catch (Exception)
		{
		}
		return errorCode == 0;
	}

	/// <summary>
	/// Reads font metrics with the retry pattern limited to two attempts: the first with no DC, the
	/// second after a pending result has created a DC with the font selected. Size is set to the
	/// struct's marshalled size so the structure carries its own size into the call.
	/// </summary>
	public static bool TryGetFontMetrics(Font font, out FontNative.FontMetrics fontParams)
	{
		fontParams = default(FontNative.FontMetrics);
		if (font == null)
		{
			return false;
		}
		IntPtr hFont = font.ToHfont();
		IntPtr cache = IntPtr.Zero;
		IntPtr hScreenDc = IntPtr.Zero;
		IntPtr hDc = IntPtr.Zero;
		IntPtr hOldFont = IntPtr.Zero;
		uint errorCode = 0;
		fontParams = default(FontNative.FontMetrics);
		fontParams.Size = Marshal.SizeOf(typeof(FontNative.FontMetrics));
		int attempt = 0;
		while (attempt < 2)
		{
			try
			{
				errorCode = 0;
				errorCode = FontNative.GetFontProperties(hDc, ref cache, ref fontParams);
				if (errorCode != 0)
				{
					if (errorCode == ErrorPending) throw new ArgumentException();
					throw new Exception();
				}
				break;
			}
			catch (ArgumentException)
			{
				hScreenDc = GdiNative.GetDC(IntPtr.Zero);
				hDc = GdiNative.CreateCompatibleDC(hScreenDc);
				hOldFont = GdiNative.SelectObject(hDc, hFont);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				break;
			}
			attempt++;
		}
		if (hOldFont != IntPtr.Zero) GdiNative.SelectObject(hDc, hOldFont);
		GdiNative.ReleaseDC(IntPtr.Zero, hDc);
		GdiNative.ReleaseDC(IntPtr.Zero, hScreenDc);
		GdiNative.DeleteObject(hFont);
		return errorCode == 0;
	}

	/// <summary>
	/// Collects one bidi level per run, leaving the end entry's slot at 0, and asks the native
	/// layout for the visual-to-logical and logical-to-visual maps over the runs. It then appends
	/// the end entry mapped to itself; with five items, four runs are reordered and index 4 maps to
	/// 4. On a non-zero code the outputs are still built from whatever the arrays hold, and false
	/// is returned.
	/// </summary>
	public static bool ComputeGlyphOrder(string test, FontNative.GlyphInfo[] items, out int[] visualToLogical, out int[] logicalToVisual)
	{
		byte[] levels = new byte[items.Length];
		for (int i = 0; i < items.Length - 1; i++)
		{
			levels[i] = items[i].Analysis.State.BidiLevel;
		}
		int[] runsVisualToLogical = new int[items.Length - 1];
		int[] runsLogicalToVisual = new int[items.Length - 1];
		uint errorCode = 0;
		try
		{
			errorCode = 0;
			errorCode = FontNative.Layout(items.Length - 1, levels, runsVisualToLogical, runsLogicalToVisual);
			if (errorCode != 0)
			{
				throw new Exception();
			}
		}
		catch (Exception ex)
		{
			Console.WriteLine(ex.Message);
		}
		visualToLogical = new int[items.Length];
		Array.Copy(runsVisualToLogical, visualToLogical, items.Length - 1);
		visualToLogical[items.Length - 1] = items.Length - 1;
		logicalToVisual = new int[items.Length];
		Array.Copy(runsLogicalToVisual, logicalToVisual, items.Length - 1);
		logicalToVisual[items.Length - 1] = items.Length - 1;
		return errorCode == 0;
	}

	/// <summary>
	/// Splits text into items, starting from base level 1 for right-to-left or 0 otherwise. The
	/// buffer has maxItems+1 slots while maxItems-1 is passed as the limit, and out-of-memory
	/// doubles maxItems (16, 32, 64) for another try.
	/// </summary>
	public static bool ReadFontNames(string test, out FontNative.GlyphInfo[] items, bool rightToLeft)
	{
		items = null;
		FontNative.NameLookup control = default(FontNative.NameLookup);
		FontNative.NameRecord state = default(FontNative.NameRecord);
		state.BidiLevel = (byte)(rightToLeft ? 1 : 0);
		int maxItems = 16;
		uint errorCode = 0;
		int tryErrorDecrease = 1000;
		while (tryErrorDecrease > 0)
		{
			FontNative.GlyphInfo[] buffer = new FontNative.GlyphInfo[maxItems + 1];
			int itemsCount = 0;
			try
			{
				errorCode = 0;
				errorCode = FontNative.Itemize(test, test.Length, maxItems - 1, ref control, ref state, buffer, ref itemsCount);
				if (errorCode != 0)
				{
					if (errorCode == ErrorOutOfMemory) throw new OutOfMemoryException();
					throw new Exception();
				}
				// The count is raised by one so the array also keeps the entry after the last
				// item, which callers use as the end position of the last run.
				itemsCount++;
				items = new FontNative.GlyphInfo[itemsCount];
				Array.Copy(buffer, items, itemsCount);
				break;
			}
			catch (OutOfMemoryException)
			{
				maxItems *= 2;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				break;
			}
			tryErrorDecrease--;
		}
		return errorCode == 0;
	}
}
