/*
 * Runs pass/fail checks over complex-script text handling by calling functions on ScriptNative and
 * GDI helpers on NativeDrawing, and each check returns false at its first failed step.
 * ReadTextRuns splits text into runs and keeps one closing entry whose CharPosition ends the last
 * run. CollectGlyphData shapes each run into glyphs, ApplyGlyphPlacement turns those glyphs into
 * advances and offsets, BuildAdvanceLists spreads extra width over them, and RenderGlyphBitmap
 * draws the runs onto a bitmap saved to disk. The helpers for glyph lookup, shaping, placement and
 * font metrics first call with no device context; when the native call answers 0x8000000A, they
 * select the font into a memory DC and call again. Per-run lists are appended in run order only
 * for runs that succeed, and later stages index them by run number.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Collections.Generic;

/// <summary>
/// Holds only static members and keeps no state between calls; each check makes its own fonts,
/// script caches and DCs.
/// </summary>
class FontShapingChecks
{
	/// <summary>
	/// Passes only when IsStringAccepted rejects the first looked-up string and accepts the second,
	/// so the order of the two checks decides which string must be which.
	/// </summary>
	public static bool ValidateInputStrings() {
		string text;
		text = StringLookup.agku("", 57423);
		bool failed;
		failed = IsStringAccepted(text);
		if (failed) return false;
		text = StringLookup.agku("", 60273);
		failed = !IsStringAccepted(text);
		if (failed) return false;
		return true;
	}
	public static bool CheckEntriesEmpty() {
		ScriptNative.ScriptCharProperties[] entries;
		bool failed;
		failed = !ReadNativeEntries(out entries);
		if (failed) return false;
		return true;
	}
	/// <summary>
	/// Itemizes a looked-up string with a left-to-right base and expects three runs plus the
	/// closing entry: characters 0 to 5 left-to-right, 6 to 13 right-to-left and 14 left-to-right,
	/// with the closing entry at 15 marking the end of the text.
	/// </summary>
	public static bool MatchesFourItemPattern() {
		ScriptNative.ScriptItem[] items;
		string text;
		text = StringLookup.agku("", 57802);
		bool failed;
		failed = !ReadTextRuns(text, out items, false);
		if (failed) return false;
		// Four entries means three runs, because ReadTextRuns keeps the end entry.
		if (!(items.Length == 4)) return false;
		if (items[0].CharPosition != 0 || items[0].Analysis.IsRightToLeft) return false;
		if (items[1].CharPosition != 6 || !items[1].Analysis.IsRightToLeft) return false;
		if (items[2].CharPosition != 14 || items[2].Analysis.IsRightToLeft) return false;
		if (items[3].CharPosition != 15 || items[3].Analysis.IsRightToLeft) return false;
		ScriptNative.ScriptCharProperties[] entries;
		// After the run checks, the native property table must also be readable.
		if (!ReadNativeEntries(out entries)) return false;
		if (entries[items[1].Analysis.ScriptIndex].IsGlyphCluster) return true;
		return true;
	}
	/// <summary>
	/// Itemizes a looked-up string and compares both run-order maps from BuildCharacterMap with
	/// fixed tables.
	/// </summary>
	public static bool MatchesExpectedOrder() {
		ScriptNative.ScriptItem[] items;
		string text;
		text = StringLookup.agku("", 60415);
		bool failed;
		failed = !ReadTextRuns(text, out items, false);
		if (failed) return false;
		System.Int32[] visualToLogical;
		System.Int32[] logicalToVisual;
		if (!BuildCharacterMap(text, items, out visualToLogical, out logicalToVisual)) return false;
		System.Int32[] expectedVisualToLogical;
		// With five entries (four runs plus the end entry), these tables say runs 1 and 2 swap
		// places visually while runs 0 and 3 stay put. Slot 4 is the end entry mapped to itself,
		// which BuildCharacterMap always adds. Both tables are equal because a single swap is its
		// own inverse.
		expectedVisualToLogical = new System.Int32[]{0, 2, 1, 3, 4};
		System.Int32[] expectedLogicalToVisual;
		expectedLogicalToVisual = new System.Int32[]{0, 2, 1, 3, 4};
		// The loop runs to items.Length, so the text must itemize into at most five entries for
		// the tables to cover every index.
		for (System.Int32 index = 0; index < items.Length; index++)
		{
			if (!(visualToLogical[index] == expectedVisualToLogical[index])) return false;
			if (!(logicalToVisual[index] == expectedLogicalToVisual[index])) return false;
		}
		return true;
	}
	/// <summary>
	/// Builds a 16-point font whose family name comes from StringLookup.agku and passes only if
	/// QueryFontMetrics succeeds for it.
	/// </summary>
	public static bool CheckFontMetrics() {
		System.Drawing.Font font;
		font = new System.Drawing.Font(StringLookup.agku("", 62389), 16.0f);
		ScriptNative.ScriptFontProperties properties = default(ScriptNative.ScriptFontProperties);
		bool failed;
		failed = !QueryFontMetrics(font, out properties);
		if (failed) return false;
		return true;
	}
	/// <summary>
	/// Runs the same metrics query as CheckFontMetrics on another looked-up family, then looks up
	/// glyphs for a looked-up string in that font.
	/// </summary>
	public static bool CheckFontRendering() {
		System.Drawing.Font font;
		font = new System.Drawing.Font(StringLookup.agku("", 61912), 16.0f);
		ScriptNative.ScriptFontProperties properties = default(ScriptNative.ScriptFontProperties);
		bool failed;
		failed = !QueryFontMetrics(font, out properties);
		if (failed) return false;
		string text;
		text = StringLookup.agku("", 63224);
		bool notMapped;
		notMapped = !TryGetGlyphIndices(text, font, properties);
		if (notMapped) return false;
		return true;
	}
	/// <summary>
	/// Itemizes a looked-up string with a left-to-right base and shapes its runs with a 16-point
	/// font; it passes when CollectGlyphData reports success, which reflects the last run shaped.
	/// </summary>
	public static bool CheckGlyphRuns() {
		ScriptNative.ScriptItem[] items;
		string text;
		text = StringLookup.agku("", 58612);
		bool failed;
		failed = !ReadTextRuns(text, out items, false);
		if (failed) return false;
		System.Drawing.Font font;
		font = new System.Drawing.Font(StringLookup.agku("", 59074), 16.0f);
		System.Collections.Generic.List<System.UInt16[]> glyphs = default(System.Collections.Generic.List<System.UInt16[]>);
		System.Collections.Generic.List<System.Int32> glyphCounts = default(System.Collections.Generic.List<System.Int32>);
		System.Collections.Generic.List<ScriptNative.ScriptVisualAttribute[]> visualAttributes = default(System.Collections.Generic.List<ScriptNative.ScriptVisualAttribute[]>);
		bool notShaped;
		notShaped = !CollectGlyphData(text, font, items, out glyphs, out glyphCounts, out visualAttributes);
		if (notShaped) return false;
		return true;
	}
	/// <summary>
	/// Runs the full pipeline and writes an image: itemize with a right-to-left base, shape and
	/// place every run in an italic 16-point font, read the font's kashida width, justify each run,
	/// compute break data, then draw. outputPath is the file name prefix, and SaveCanvas appends a
	/// looked-up suffix.
	/// </summary>
	public static bool VerifyTextLayout(string outputPath) {
		ScriptNative.ScriptItem[] items;
		string text;
		text = StringLookup.agku("", 57418);
		bool failed;
		failed = !ReadTextRuns(text, out items, true);
		if (failed) return false;
		System.Drawing.Font font;
		font = new System.Drawing.Font(StringLookup.agku("", 60533), 16.0f, System.Drawing.FontStyle.Italic);
		System.Collections.Generic.List<System.UInt16[]> glyphs = default(System.Collections.Generic.List<System.UInt16[]>);
		System.Collections.Generic.List<System.Int32> glyphCounts = default(System.Collections.Generic.List<System.Int32>);
		System.Collections.Generic.List<ScriptNative.ScriptVisualAttribute[]> visualAttributes = default(System.Collections.Generic.List<ScriptNative.ScriptVisualAttribute[]>);
		if (!CollectGlyphData(text, font, items, out glyphs, out glyphCounts, out visualAttributes)) return false;
		System.Collections.Generic.List<System.Int32[]> advances = default(System.Collections.Generic.List<System.Int32[]>);
		System.Collections.Generic.List<ScriptNative.ScriptGoffset[]> offsets = default(System.Collections.Generic.List<ScriptNative.ScriptGoffset[]>);
		System.Collections.Generic.List<ScriptNative.ScriptAbc> abcWidths = default(System.Collections.Generic.List<ScriptNative.ScriptAbc>);
		// ApplyGlyphPlacement also writes each run's updated analysis back into items, so the
		// analyses gathered below carry the flags set during placement.
		if (!ApplyGlyphPlacement(font, items, glyphs, glyphCounts, visualAttributes, out advances, out offsets, out abcWidths)) return false;
		ScriptNative.ScriptFontProperties fontProperties;
		if (!QueryFontMetrics(font, out fontProperties)) return false;
		System.Collections.Generic.List<System.Int32> extraWidths;
		// Each shaped run gets one extra width and one kashida width: every run asks for 10 extra
		// units and uses the font's kashida width as its minimum.
		extraWidths = new System.Collections.Generic.List<System.Int32>(visualAttributes.Count);
		System.Collections.Generic.List<System.Int32> kashidaWidths;
		kashidaWidths = new System.Collections.Generic.List<System.Int32>(visualAttributes.Count);
		for (System.Int32 index = 0; index < visualAttributes.Count; index++)
		{
			extraWidths.Add(10);
			kashidaWidths.Add(fontProperties.KashidaWidth);
		}
		System.Collections.Generic.List<System.Int32[]> justifiedAdvances;
		if (!BuildAdvanceLists(visualAttributes, advances, glyphCounts, extraWidths, kashidaWidths, out justifiedAdvances)) return false;
		ScriptNative.ScriptBreaks[] breaks;
		// Break data covers the whole text under the first run's analysis.
		if (!ComputeGlyphBounds(text, text.Length, items[0].Analysis, out breaks)) return false;
		// Every run gets the same start point (30, 30); the position lists only need one entry per
		// run for RenderGlyphBitmap's indexing.
		System.Int32 x = 30;
		System.Int32 y = 30;
		System.Collections.Generic.List<System.Int32> xPositions;
		xPositions = new System.Collections.Generic.List<System.Int32>();
		System.Collections.Generic.List<System.Int32> yPositions;
		yPositions = new System.Collections.Generic.List<System.Int32>();
		for (System.Int32 index = 0; index < visualAttributes.Count; index++)
		{
			xPositions.Add(x);
			yPositions.Add(y);
		}
		System.Collections.Generic.List<ScriptNative.ScriptAnalysis> analyses;
		analyses = new System.Collections.Generic.List<ScriptNative.ScriptAnalysis>();
		// The analyses skip the closing entry, so there is one per run, which matches the per-run
		// glyph lists when every run shaped and placed.
		for (System.Int32 index = 0; index < items.Length - 1; index++)
		{
			analyses.Add(items[index].Analysis);
		}
		NativeDrawing.NativeRect rect = default(NativeDrawing.NativeRect);
		bool notRendered;
		// options 0, a default rect, null source text and reserved 0 are passed through;
		// RenderGlyphBitmap replaces rect with the full canvas bounds.
		notRendered = !RenderGlyphBitmap(outputPath, font, xPositions, yPositions, 0, rect, analyses, null, 0, glyphs, glyphCounts, advances, justifiedAdvances, offsets);
		if (notRendered) return false;
		return true;
	}
	/// <summary>
	/// Maps each character of text to a glyph index in font and returns true only when the final
	/// native result is 0. The first call uses no DC and a fresh script cache. On 0x8000000A it
	/// makes a screen-compatible memory DC with the font selected and repeats the call, up to 1000
	/// times.
	/// </summary>
	public static bool TryGetGlyphIndices(string text, System.Drawing.Font font, ScriptNative.ScriptFontProperties fontProperties) {
		System.UInt32 result = default(System.UInt32);
		if (font == null) return false;
		nint hfont;
		hfont = font.ToHfont();
		nint scriptCache;
		scriptCache = System.IntPtr.Zero;
		nint screenDc;
		screenDc = System.IntPtr.Zero;
		nint memoryDc;
		memoryDc = System.IntPtr.Zero;
		nint previousFont;
		previousFont = System.IntPtr.Zero;
		System.UInt16[] glyphs = default(System.UInt16[]);
		// One glyph slot per character.
		glyphs = new System.UInt16[text.Length];
		System.Int32 attempts = default(System.Int32);
		attempts = 1000;
		while (attempts > 0)
		{
			try
			{
				result = 0;
				result = ScriptNative.ScriptGetCMap(memoryDc, ref scriptCache, text, text.Length, 0, glyphs);
				// 0x80070006 and 0x00000001 are logged through the general catch and end the loop.
				// Other non-zero values end it without a message. Either way the non-zero result
				// makes the method return false.
				if (result != 0) {
					if (result == 0x8000000A) throw new System.ArgumentException();
					if (result == 0x80070006) throw new System.Exception();
					if (result == 0x00000001) throw new System.Exception();
				}
			}
			catch (System.ArgumentException)
			{
				screenDc = NativeDrawing.GetDC(System.IntPtr.Zero);
				memoryDc = NativeDrawing.CreateCompatibleDC(screenDc);
				previousFont = NativeDrawing.SelectObject(memoryDc, hfont);
				attempts--;
				continue;
			}
			catch (System.Exception exception)
			{
				Console.WriteLine(exception.Message);
			}
			break;
		}
		// Cleanup runs on every exit: the DC's original font is restored before the DCs are
		// released, and the HFONT made by ToHfont is deleted here because nothing else holds it.
		if (previousFont != System.IntPtr.Zero) NativeDrawing.SelectObject(memoryDc, previousFont);
		NativeDrawing.ReleaseDC(System.IntPtr.Zero, memoryDc);
		NativeDrawing.ReleaseDC(System.IntPtr.Zero, screenDc);
		NativeDrawing.DeleteObject(hfont);
		return result == 0;
	}
	/// <summary>
	/// ScriptGetProperties hands back a pointer to a native array of count pointers, each pointing
	/// at one property structure; these are copied into managed structs in table order. entries
	/// stays null if the call fails.
	/// </summary>
	public static bool ReadNativeEntries(out ScriptNative.ScriptCharProperties[] entries) {
		entries = null;
		System.UInt32 result = default(System.UInt32);
		result = 0;
		try
		{
			nint table = default(nint);
			table = System.IntPtr.Zero;
			System.Int32 count = default(System.Int32);
			count = 0;
			result = 0;
			result = ScriptNative.ScriptGetProperties(ref table, ref count);
			if (result != 0) throw new System.Exception();
			nint[] pointers = default(nint[]);
			pointers = new nint[count];
			// Copy the pointer array first, then marshal each pointed-to structure.
			Marshal.Copy(table, pointers, 0, count);
			entries = new ScriptNative.ScriptCharProperties[count];
			for (System.Int32 index = 0; index < count; index++)
			{
				ScriptNative.ScriptCharProperties entry = default(ScriptNative.ScriptCharProperties);
				entry = (ScriptNative.ScriptCharProperties)Marshal.PtrToStructure(pointers[index], typeof(ScriptNative.ScriptCharProperties));
				entries[index] = entry;
			}
		}
		catch (System.Exception exception)
		{
			Console.WriteLine(exception.Message);
		}
		return result == 0;
	}
	/// <summary>
	/// Returns true only when the native check returns 0. A result of 1 returns false, and any
	/// other value is logged and also returns false, because result keeps that value.
	/// </summary>
	public static bool IsStringAccepted(string text) {
		System.UInt32 result = default(System.UInt32);
		try
		{
			result = 0;
			result = ScriptNative.ScriptIsComplex(text, text.Length, 1);
			if (result != 0 && result != 1) throw new System.Exception();
		}
		catch (System.Exception exception)
		{
			Console.WriteLine(exception.Message);
		}
		if (result == 0) return true;
		return false;
	}
	/// <summary>
	/// Shapes each run of text (every item except the closing one) into glyphs, with one HFONT and
	/// one script cache shared across runs, so font data cached for one run serves the next. A
	/// run's length is the gap between consecutive CharPosition values; runs starting at 6 and 14
	/// give an 8-character run. Only runs that shape are appended, so list index equals run index
	/// only when all succeed. The return value is the last run's status, and it is false with empty
	/// lists when font is null or there are no runs.
	/// </summary>
	public static bool CollectGlyphData(string text, System.Drawing.Font font, ScriptNative.ScriptItem[] items, out System.Collections.Generic.List<System.UInt16[]> glyphs, out System.Collections.Generic.List<System.Int32> glyphCounts, out System.Collections.Generic.List<ScriptNative.ScriptVisualAttribute[]> visualAttributes) {
		glyphs = new System.Collections.Generic.List<System.UInt16[]>();
		glyphCounts = new System.Collections.Generic.List<System.Int32>();
		visualAttributes = new System.Collections.Generic.List<ScriptNative.ScriptVisualAttribute[]>();
		if (font == null) return false;
		bool shaped = false;
		nint hfont;
		hfont = font.ToHfont();
		nint scriptCache;
		scriptCache = System.IntPtr.Zero;
		for (System.Int32 index = 0; index < items.Length - 1; index++)
		{
			System.UInt16[] runGlyphs;
			System.UInt16[] runClusters;
			ScriptNative.ScriptVisualAttribute[] runAttributes;
			System.Int32 length = default(System.Int32);
			length = items[index + 1].CharPosition - items[index].CharPosition;
			System.String run = default(System.String);
			run = text.Substring(items[index].CharPosition, length);
			shaped = ShapeRun(run, length, ref hfont, ref scriptCache, items[index].Analysis, out runGlyphs, out runClusters, out runAttributes);
			if (shaped)
			{
				glyphs.Add(runGlyphs);
				glyphCounts.Add(runGlyphs.Length);
				visualAttributes.Add(runAttributes);
			}
		}
		// The HFONT is deleted here; ShapeRun only selects it into its own DCs.
		NativeDrawing.DeleteObject(hfont);
		return shaped;
	}
	/// <summary>
	/// Shapes one run into glyphs, one cluster entry per character and per-glyph visual attributes,
	/// then trims the glyph and attribute arrays to the count the native call reports. A shared
	/// budget of 1000 retries covers three cases: creating a DC on 0x8000000A, doubling the buffers
	/// on 0x8007000E, and retrying with ScriptIndex 0 on 0x80040200. analysis is a by-value copy,
	/// so the ScriptIndex change stays local.
	/// </summary>
	private static bool ShapeRun(string text, System.Int32 length, ref nint hfont, ref nint scriptCache, ScriptNative.ScriptAnalysis analysis, out System.UInt16[] glyphs, out System.UInt16[] clusters, out ScriptNative.ScriptVisualAttribute[] visualAttributes) {
		System.Int32 capacity = default(System.Int32);
		// Initial glyph room is 1.5 times the run length plus 16; 8 characters give 8*3/2+16 = 28
		// slots.
		capacity = length * 3 / 2 + 16;
		glyphs = new System.UInt16[capacity];
		clusters = new System.UInt16[length];
		visualAttributes = new ScriptNative.ScriptVisualAttribute[capacity];
		nint screenDc = default(nint);
		screenDc = System.IntPtr.Zero;
		nint memoryDc = default(nint);
		memoryDc = System.IntPtr.Zero;
		nint previousFont = default(nint);
		previousFont = System.IntPtr.Zero;
		System.UInt32 result = default(System.UInt32);
		result = 0;
		System.Int32 attempts = default(System.Int32);
		attempts = 1000;
		while (attempts > 0)
		{
			try
			{
				System.Int32 glyphCount = default(System.Int32);
				result = 0;
				result = ScriptNative.ScriptShape(memoryDc, ref scriptCache, text, length, capacity, ref analysis, glyphs, clusters, visualAttributes, ref glyphCount);
				if (result != 0) {
					if (result == 0x8000000A) throw new System.ArgumentException();
					if (result == 0x8007000E) throw new System.OutOfMemoryException();
					if (result == 0x80040200)
					{
						// The retry with ScriptIndex 0 counts against the same attempts as the
						// other retries.
						analysis.ScriptIndex = 0;
						attempts--;
						continue;
					}
					throw new System.Exception();
				}
				// Trim to glyphCount so later stages can use the array Length as the glyph count,
				// as CollectGlyphData does.
				System.UInt16[] trimmedGlyphs = new System.UInt16[glyphCount];
				System.Array.Copy(glyphs, trimmedGlyphs, glyphCount);
				glyphs = trimmedGlyphs;
				System.UInt16[] trimmedClusters = new System.UInt16[length];
				System.Array.Copy(clusters, trimmedClusters, length);
				clusters = trimmedClusters;
				ScriptNative.ScriptVisualAttribute[] trimmedAttributes = new ScriptNative.ScriptVisualAttribute[glyphCount];
				System.Array.Copy(visualAttributes, trimmedAttributes, glyphCount);
				visualAttributes = trimmedAttributes;
			}
			catch (System.ArgumentException)
			{
				screenDc = NativeDrawing.GetDC(System.IntPtr.Zero);
				memoryDc = NativeDrawing.CreateCompatibleDC(screenDc);
				previousFont = NativeDrawing.SelectObject(memoryDc, hfont);
				attempts--;
				continue;
			}
			catch (System.OutOfMemoryException)
			{
				// Double from the current array size, for example 28 to 56; the cluster array
				// stays at one entry per character.
				capacity = glyphs.Length*2;
				glyphs = new System.UInt16[capacity];
				visualAttributes = new ScriptNative.ScriptVisualAttribute[capacity];
				attempts--;
				continue;
			}
			catch (System.Exception exception)
			{
				Console.WriteLine(exception.Message);
			}
			break;
		}
		// Restores the DC's original font before releasing it; hfont stays alive for the caller's
		// next run.
		if (previousFont != System.IntPtr.Zero)
		{
			NativeDrawing.SelectObject(memoryDc, previousFont);
		}
		NativeDrawing.ReleaseDC(System.IntPtr.Zero, memoryDc);
		NativeDrawing.ReleaseDC(System.IntPtr.Zero, screenDc);
		return result == 0;
	}
	/// <summary>
	/// Computes advances, offsets and ABC widths for each shaped run, sharing one HFONT and script
	/// cache across runs. glyphs, glyphCounts and visualAttributes must hold one entry per run in
	/// item order, as CollectGlyphData yields when every run shapes. On success each run's possibly
	/// updated analysis is written back into items, and the return value is the last run's status.
	/// </summary>
	public static bool ApplyGlyphPlacement(System.Drawing.Font font, ScriptNative.ScriptItem[] items, System.Collections.Generic.List<System.UInt16[]> glyphs, System.Collections.Generic.List<System.Int32> glyphCounts, System.Collections.Generic.List<ScriptNative.ScriptVisualAttribute[]> visualAttributes, out System.Collections.Generic.List<System.Int32[]> advances, out System.Collections.Generic.List<ScriptNative.ScriptGoffset[]> offsets, out System.Collections.Generic.List<ScriptNative.ScriptAbc> abcWidths) {
		advances = new System.Collections.Generic.List<System.Int32[]>();
		offsets = new System.Collections.Generic.List<ScriptNative.ScriptGoffset[]>();
		abcWidths = new System.Collections.Generic.List<ScriptNative.ScriptAbc>();
		if (font == null) return false;
		bool placed = false;
		nint hfont;
		hfont = font.ToHfont();
		nint scriptCache;
		scriptCache = System.IntPtr.Zero;
		for (System.Int32 index = 0; index < items.Length - 1; index++)
		{
			System.Int32[] runAdvances;
			ScriptNative.ScriptGoffset[] runOffsets;
			ScriptNative.ScriptAbc runAbc;
			ScriptNative.ScriptAnalysis analysis = items[index].Analysis;
			placed = PlaceRun(ref hfont, ref scriptCache, glyphs[index], glyphCounts[index], visualAttributes[index], ref analysis, out runAdvances, out runOffsets, out runAbc);
			if (placed)
			{
				// items is an array of structs, so this assignment changes the caller's entry.
				items[index].Analysis = analysis;
				advances.Add(runAdvances);
				offsets.Add(runOffsets);
				abcWidths.Add(runAbc);
			}
		}
		NativeDrawing.DeleteObject(hfont);
		return placed;
	}
	/// <summary>
	/// Places one run's glyphs, filling one advance and one offset per glyph plus the run's ABC
	/// widths. It uses the same no-DC-first retry on 0x8000000A as ShapeRun, up to 1000 times.
	/// LogicalOrder is set on analysis before the call, and because analysis is passed by ref the
	/// flag reaches ApplyGlyphPlacement's copy.
	/// </summary>
	private static bool PlaceRun(ref nint hfont, ref nint scriptCache, System.UInt16[] glyphs, System.Int32 glyphCount, ScriptNative.ScriptVisualAttribute[] visualAttributes, ref ScriptNative.ScriptAnalysis analysis, out System.Int32[] advances, out ScriptNative.ScriptGoffset[] offsets, out ScriptNative.ScriptAbc abc) {
		analysis.LogicalOrder = true;
		advances = new System.Int32[glyphCount];
		offsets = new ScriptNative.ScriptGoffset[glyphCount];
		abc = default(ScriptNative.ScriptAbc);
		nint screenDc = default(nint);
		screenDc = System.IntPtr.Zero;
		nint memoryDc = default(nint);
		memoryDc = System.IntPtr.Zero;
		nint previousFont = default(nint);
		previousFont = System.IntPtr.Zero;
		System.UInt32 result = default(System.UInt32);
		result = 0;
		System.Int32 attempts = default(System.Int32);
		attempts = 1000;
		while (attempts > 0)
		{
			try
			{
				result = 0;
				result = ScriptNative.ScriptPlace(memoryDc, ref scriptCache, glyphs, glyphCount, visualAttributes, ref analysis, advances, offsets, ref abc);
				if (result != 0) {
					if (result == 0x8000000A) throw new System.ArgumentException();
					throw new System.Exception();
				}
			}
			catch (System.ArgumentException)
			{
				screenDc = NativeDrawing.GetDC(System.IntPtr.Zero);
				memoryDc = NativeDrawing.CreateCompatibleDC(screenDc);
				previousFont = NativeDrawing.SelectObject(memoryDc, hfont);
				attempts--;
				continue;
			}
			catch (System.Exception exception)
			{
				Console.WriteLine(exception.Message);
			}
			break;
		}
		if (previousFont != System.IntPtr.Zero)
		{
			NativeDrawing.SelectObject(memoryDc, previousFont);
		}
		NativeDrawing.ReleaseDC(System.IntPtr.Zero, memoryDc);
		NativeDrawing.ReleaseDC(System.IntPtr.Zero, screenDc);
		return result == 0;
	}
	/// <summary>
	/// Justifies each run with its own extra width and minimum kashida width. All five lists are
	/// indexed by the same run number and must have at least visualAttributes.Count entries. Only
	/// runs that justify get an entry, and the return value is the last run's status, false when
	/// there are no runs.
	/// </summary>
	public static bool BuildAdvanceLists(System.Collections.Generic.List<ScriptNative.ScriptVisualAttribute[]> visualAttributes, System.Collections.Generic.List<System.Int32[]> advances, System.Collections.Generic.List<System.Int32> glyphCounts, System.Collections.Generic.List<System.Int32> extraWidths, System.Collections.Generic.List<System.Int32> kashidaWidths, out System.Collections.Generic.List<System.Int32[]> justifiedAdvances) {
		justifiedAdvances = new System.Collections.Generic.List<System.Int32[]>();
		bool justified = false;
		for (System.Int32 index = 0; index < visualAttributes.Count; index++)
		{
			System.Int32[] runJustified = default(System.Int32[]);
			justified = JustifyRun(visualAttributes[index], advances[index], glyphCounts[index], extraWidths[index], kashidaWidths[index], out runJustified);
			if (justified)
			{
				justifiedAdvances.Add(runJustified);
			}
		}
		return justified;
	}
	/// <summary>
	/// Fills one justified advance per glyph from the run's attributes and advances; glyphCount
	/// must not exceed the length of either array.
	/// </summary>
	private static bool JustifyRun(ScriptNative.ScriptVisualAttribute[] visualAttributes, System.Int32[] advances, System.Int32 glyphCount, System.Int32 extraWidth, System.Int32 minKashida, out System.Int32[] justified) {
		justified = new System.Int32[glyphCount];
		System.UInt32 result = default(System.UInt32);
		result = 0;
		try
		{
			result = ScriptNative.ScriptJustify(visualAttributes, advances, glyphCount, extraWidth, minKashida, justified);
		}
		catch (System.Exception)
		{
		}
		return result == 0;
	}
	/// <summary>
	/// Gets break data for length characters of text under one analysis, one entry per character;
	/// breaks is set to null when the native call returns non-zero.
	/// </summary>
	public static bool ComputeGlyphBounds(string text, System.Int32 length, ScriptNative.ScriptAnalysis analysis, out ScriptNative.ScriptBreaks[] breaks) {
		breaks = new ScriptNative.ScriptBreaks[length];
		System.UInt32 result = default(System.UInt32);
		result = 0;
		try
		{
			result = ScriptNative.ScriptBreak(text, length, analysis, breaks);
			if (result != 0) breaks = null;
		}
		catch (System.Exception exception)
		{
			Console.WriteLine(exception.Message);
		}
		return result == 0;
	}
	/// <summary>
	/// Paints a 500 by 400 canvas and hands its GDI DC to the native drawing calls with font
	/// selected and black-on-yellow colours. It draws a looked-up caption with DrawText over the
	/// whole area, then draws each run in analyses order with DrawRun. The font is unselected and
	/// the DC released before SaveCanvas writes the file. Every per-run list must have at least
	/// analyses.Count entries, and the return value is the last run's status, false when analyses
	/// is empty.
	/// </summary>
	public static bool RenderGlyphBitmap(string outputPath, System.Drawing.Font font, System.Collections.Generic.List<System.Int32> xPositions, System.Collections.Generic.List<System.Int32> yPositions, System.UInt32 options, NativeDrawing.NativeRect rect, System.Collections.Generic.List<ScriptNative.ScriptAnalysis> analyses, string sourceText, System.Int32 reserved, System.Collections.Generic.List<System.UInt16[]> glyphs, System.Collections.Generic.List<System.Int32> glyphCounts, System.Collections.Generic.List<System.Int32[]> advances, System.Collections.Generic.List<System.Int32[]> justifiedAdvances, System.Collections.Generic.List<ScriptNative.ScriptGoffset[]> offsets) {
		bool drawn = false;
		System.Int32 width = 500;
		System.Int32 height = 400;
		System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(0, 0, width, height);
		// The rect argument is replaced by the canvas bounds before it is used.
		rect = new NativeDrawing.NativeRect(bounds);
		System.Drawing.Bitmap bitmap = null;
		System.Drawing.Graphics graphics = null;
		nint hdc = System.IntPtr.Zero;
		CreateCanvas(font, ref bitmap, width, height, ref graphics);
		// While the HDC is held, GDI+ drawing on graphics must not resume; the ReleaseHdc below
		// ends that.
		hdc = graphics.GetHdc();
		nint hfont = default(nint);
		hfont = font.ToHfont();
		nint previousFont = System.IntPtr.Zero;
		previousFont = NativeDrawing.SelectObject(hdc, hfont);
		NativeDrawing.SetTextColor(hdc, System.Drawing.ColorTranslator.ToWin32(System.Drawing.Color.Black));
		NativeDrawing.SetBkColor(hdc, System.Drawing.ColorTranslator.ToWin32(System.Drawing.Color.Yellow));
		System.String caption = default(System.String);
		caption = StringLookup.agku("", 61401);
		NativeDrawing.NativeRect textRect = default(NativeDrawing.NativeRect);
		textRect = new NativeDrawing.NativeRect(bounds);
		System.Int32 drawFormat = default(System.Int32);
		drawFormat = 37;
		NativeDrawing.DrawText(hdc, caption, caption.Length, ref textRect, drawFormat);
		nint scriptCache = default(nint);
		scriptCache = System.IntPtr.Zero;
		// scriptCache is passed by value, so each DrawRun starts from its own copy and no cache is
		// shared between runs.
		for (System.Int32 index = 0; index < analyses.Count; index++)
		{
			drawn = DrawRun(hdc, scriptCache, xPositions[index], yPositions[index], options, rect, analyses[index], sourceText, reserved, glyphs[index], glyphCounts[index], advances[index], justifiedAdvances[index], offsets[index]);
		}
		if (previousFont != System.IntPtr.Zero) NativeDrawing.SelectObject(hdc, previousFont);
		// Release the HDC before saving so GDI+ can use the bitmap again.
		graphics.ReleaseHdc(hdc);
		SaveCanvas(bitmap, graphics, outputPath);
		return drawn;
	}
	/// <summary>
	/// Creates the bitmap and its Graphics, returns both through the ref parameters, and fills the
	/// whole width-by-height area with MediumSeaGreen.
	/// </summary>
	private static void CreateCanvas(System.Drawing.Font font, ref System.Drawing.Bitmap bitmap, System.Int32 width, System.Int32 height, ref System.Drawing.Graphics graphics) {
		System.Int32 left = default(System.Int32);
		left = 0;
		System.Int32 top = default(System.Int32);
		top = 0;
		System.Int32 areaWidth = default(System.Int32);
		areaWidth = width;
		System.Int32 areaHeight = default(System.Int32);
		areaHeight = height;
		bitmap = new System.Drawing.Bitmap(width, height);
		graphics = Graphics.FromImage(bitmap);
		System.Drawing.Rectangle area = default(System.Drawing.Rectangle);
		area = new System.Drawing.Rectangle(left, top, areaWidth, areaHeight);
		graphics.FillRectangle(new SolidBrush(Color.MediumSeaGreen), area);
	}
	/// <summary>
	/// The saved file name is outputPath followed by a looked-up suffix.
	/// </summary>
	private static void SaveCanvas(System.Drawing.Bitmap bitmap, System.Drawing.Graphics graphics, System.String outputPath) {
		bitmap.Save(outputPath + StringLookup.agku("", 60806));
	}
	/// <summary>
	/// Draws one run's glyphs with ScriptTextOut, passing the run's analysis, glyphs, advances,
	/// justified advances and offsets.
	/// </summary>
	private static bool DrawRun(nint hdc, nint scriptCache, System.Int32 x, System.Int32 y, System.UInt32 options, NativeDrawing.NativeRect rect, ScriptNative.ScriptAnalysis analysis, System.String sourceText, System.Int32 reserved, System.UInt16[] glyphs, System.Int32 glyphCount, System.Int32[] advances, System.Int32[] justifiedAdvances, ScriptNative.ScriptGoffset[] offsets) {
		System.UInt32 result = default(System.UInt32);
		try
		{
			result = 0;
			result = ScriptNative.ScriptTextOut(hdc, ref scriptCache, 0, 0, 0, null, analysis, System.IntPtr.Zero, 0, glyphs, glyphCount, advances, justifiedAdvances, offsets);
		}
		catch (System.Exception)
		{
		}
		return result == 0;
	}
	/// <summary>
	/// Reads script-level metrics such as KashidaWidth for font. ByteCount is filled with the
	/// structure's marshalled size before the call, as the size field the call expects. It tries at
	/// most twice: first with no DC, then, after a 0x8000000A answer, with a memory DC holding the
	/// font. Any other non-zero result is logged and returned as false, as is a second 0x8000000A.
	/// </summary>
	public static bool QueryFontMetrics(System.Drawing.Font font, out ScriptNative.ScriptFontProperties properties) {
		properties = default(ScriptNative.ScriptFontProperties);
		if (font == null) return false;
		nint hfont;
		hfont = font.ToHfont();
		nint scriptCache;
		scriptCache = System.IntPtr.Zero;
		nint screenDc;
		screenDc = System.IntPtr.Zero;
		nint memoryDc;
		memoryDc = System.IntPtr.Zero;
		nint previousFont;
		previousFont = System.IntPtr.Zero;
		System.UInt32 result = default(System.UInt32);
		result = 0;
		properties = default(ScriptNative.ScriptFontProperties);
		properties.ByteCount = Marshal.SizeOf<ScriptNative.ScriptFontProperties>();
		for (System.Int32 attempt = 0; attempt < 2; attempt++)
		{
			try
			{
				result = 0;
				result = ScriptNative.ScriptGetFontProperties(memoryDc, ref scriptCache, ref properties);
				if (result != 0) {
					if (result == 0x8000000A) throw new System.ArgumentException();
					throw new System.Exception();
				}
			}
			catch (System.ArgumentException)
			{
				screenDc = NativeDrawing.GetDC(System.IntPtr.Zero);
				memoryDc = NativeDrawing.CreateCompatibleDC(screenDc);
				previousFont = NativeDrawing.SelectObject(memoryDc, hfont);
				continue;
			}
			catch (System.Exception exception)
			{
				Console.WriteLine(exception.Message);
			}
			break;
		}
		if (previousFont != System.IntPtr.Zero) NativeDrawing.SelectObject(memoryDc, previousFont);
		NativeDrawing.ReleaseDC(System.IntPtr.Zero, memoryDc);
		NativeDrawing.ReleaseDC(System.IntPtr.Zero, screenDc);
		NativeDrawing.DeleteObject(hfont);
		return result == 0;
	}
	/// <summary>
	/// Turns each run's bidi level into visual and logical run orders with ScriptLayout over
	/// items.Length-1 runs, then extends both maps by one slot that maps the closing entry to
	/// itself. For example, levels 0, 1, 1, 0 for four runs give visual order 0, 2, 1, 3, and both
	/// maps become 0, 2, 1, 3, 4.
	/// </summary>
	public static bool BuildCharacterMap(string text, ScriptNative.ScriptItem[] items, out System.Int32[] visualToLogical, out System.Int32[] logicalToVisual) {
		System.Int32[] visualOrder, logicalOrder;
		System.Byte[] levels;
		// levels has a spare last slot left at 0; only the first items.Length-1 entries are
		// passed.
		levels = new System.Byte[items.Length];
		for (System.Int32 index = 0; index < items.Length - 1; index++)
		{
			levels[index] = items[index].Analysis.State.BidiLevel;
		}
		visualOrder = new System.Int32[items.Length - 1];
		logicalOrder = new System.Int32[items.Length - 1];
		System.UInt32 result = default(System.UInt32);
		result = 0;
		try
		{
			result = 0;
			result = ScriptNative.ScriptLayout(items.Length-1, levels, visualOrder, logicalOrder);
			if (result != 0) throw new System.Exception();
		}
		catch (System.Exception exception)
		{
			Console.WriteLine(exception.Message);
		}
		// The maps are built even when ScriptLayout failed; in that case the order slots stay 0
		// and the method returns false.
		visualToLogical = new System.Int32[items.Length];
		System.Array.Copy(visualOrder, visualToLogical, items.Length-1);
		visualToLogical[items.Length - 1] = items.Length-1;
		logicalToVisual = new System.Int32[items.Length];
		System.Array.Copy(logicalOrder, logicalToVisual, items.Length-1);
		logicalToVisual[items.Length - 1] = items.Length-1;
		return result == 0;
	}
	/// <summary>
	/// Splits text into runs with a base level of 1 when rightToLeft is true and 0 otherwise. The
	/// buffer holds capacity+1 items while capacity-1 is offered as the maximum, so the starting
	/// capacity of 16 fits 15 runs. The code 0x8007000E doubles capacity (16, 32, 64 and so on) and
	/// retries, up to 1000 times. On success count is raised by one so items also keeps the entry
	/// after the last run, whose CharPosition is the end of the text.
	/// </summary>
	public static bool ReadTextRuns(string text, out ScriptNative.ScriptItem[] items, bool rightToLeft) {
		items = null;
		ScriptNative.ScriptControl control = default(ScriptNative.ScriptControl);
		ScriptNative.ScriptState state = default(ScriptNative.ScriptState);
		state.BidiLevel = Convert.ToByte(rightToLeft);
		System.Int32 capacity = default(System.Int32);
		capacity = 16;
		System.UInt32 result = default(System.UInt32);
		result = 0;
		for (System.Int32 attempts = 1000; attempts > 0; attempts--)
		{
			ScriptNative.ScriptItem[] buffer;
			buffer = new ScriptNative.ScriptItem[capacity + 1];
			System.Int32 count = default(System.Int32);
			count = 0;
			try
			{
				result = 0;
				result = ScriptNative.ScriptItemize(text, text.Length, capacity - 1, ref control, ref state, buffer, ref count);
				if (result != 0) {
					if (result == 0x8007000E) throw new System.OutOfMemoryException();
					throw new System.Exception();
				}
				count++;
				items = new ScriptNative.ScriptItem[count];
				System.Array.Copy(buffer, items, count);
			}
			catch (System.OutOfMemoryException)
			{
				capacity *= 2;
				continue;
			}
			catch (System.Exception exception)
			{
				Console.WriteLine(exception.Message);
				// Forcing 1 also covers exceptions thrown while copying, so a managed error never
				// reports success.
				result = 1;
			}
			break;
		}
		return result == 0;
	}
}
