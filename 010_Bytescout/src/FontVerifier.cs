/*
 * Runs self-checks against a native text API, most of them chaining the same steps: split a string
 * into items, shape each item into glyphs, place and lay them out, then draw them onto a bitmap
 * that is saved to disk. TryParseFontDescriptors produces the item array that every later step
 * shares: each entry's alvi is a run's start offset, the next entry's alvi is its end, and attp
 * travels with the run through shaping, placing and drawing. Several native calls start with a
 * zero handle; when one returns 0x8000000A, the method gets new handles from alzb and alzg, passes
 * the font handle to alze, and retries. At the end it hands the value alze returned back to alze
 * and passes the handles to alzc. Each check returns true only when its native calls reported
 * status zero.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

class FontVerifier
{
    /// <summary>
    /// Passes only when the first string is rejected by ValidateFontName and the second is
    /// accepted; either other outcome returns false.
    /// </summary>
    public static bool ValidateFontNamePair()
    {
        string str = StringDecryptor.DecryptString("", 59595);
        if (ValidateFontName(str))
        {
            return false;
        }
        str = StringDecryptor.DecryptString("", 58575);
        if (!ValidateFontName(str))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Only the status counts; the enumerated array is discarded.
    /// </summary>
    public static bool CanEnumerateFonts()
    {
        NativeFontApi.cpk[] fonts;
        if (!TryEnumerateFontFamilies(out fonts))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Parses without word breaking, then checks the exact item layout before also requiring font
    /// enumeration to succeed.
    /// </summary>
    public static bool ValidateFontTableLayout()
    {
        string str_to_shape = StringDecryptor.DecryptString("", 59206);
        NativeFontApi.cpd[] codes;
        if (!TryParseFontDescriptors(str_to_shape, out codes, false))
        {
            return false;
        }
        // Four entries are three runs plus the closing entry whose offset ends the last run;
        // offsets 0, 6, 14 and 15 give runs of 6, 8 and 1 characters.
        if (codes.Length != 4)
        {
            return false;
        }
        if ((codes[0].alvi != 0) || (codes[0].attp.attr != false))
        {
            return false;
        }
        // Only the second run must have attr set; the first, third and closing entries must have
        // it clear.
        if ((codes[1].alvi != 6) || (codes[1].attp.attr != true))
        {
            return false;
        }
        if ((codes[2].alvi != 14) || (codes[2].attp.attr != false))
        {
            return false;
        }
        if ((codes[3].alvi != 15) || (codes[3].attp.attr != false))
        {
            return false;
        }
        NativeFontApi.cpk[] fonts;
        if (!TryEnumerateFontFamilies(out fonts))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Checks that the two orderings from TryBuildCharacterMap both swap the second and third runs
    /// and leave the rest in place.
    /// </summary>
    public static bool MatchesGlyphOrder()
    {
        string str_to_shape = StringDecryptor.DecryptString("", 62538);
        NativeFontApi.cpd[] codes;
        if (!TryParseFontDescriptors(str_to_shape, out codes, false))
        {
            return false;
        }
        int[] ret_cps;
        int[] ret_idxs;
        if (!TryBuildCharacterMap(str_to_shape, codes, out ret_cps, out ret_idxs))
        {
            return false;
        }
        // The final slot is always filled with the run count by TryBuildCharacterMap, so with five
        // entries the value 4 matches without help from the native call.
        int[] ref_cps = new int[] { 0, 2, 1, 3, 4 };
        int[] ref_idxs = new int[] { 0, 2, 1, 3, 4 };
        for (int i = 0; i < codes.Length; i++)
        {
            if (ret_cps[i] != ref_cps[i])
            {
                return false;
            }
            if (ret_idxs[i] != ref_idxs[i])
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Font(name, 16) uses points as the unit; only the metrics call's status is checked.
    /// </summary>
    public static bool CanCreateFontHandle()
    {
        System.Drawing.Font ft = new System.Drawing.Font(StringDecryptor.DecryptString("", 61781), 16);
        NativeFontApi.cpf info;
        if (!TryGetFontMetrics(ft, out info))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Metrics are fetched first because TryMeasureText takes them as an argument, and the same
    /// font object is reused for both calls.
    /// </summary>
    public static bool CanRenderText()
    {
        System.Drawing.Font ft = new System.Drawing.Font(StringDecryptor.DecryptString("", 57829), 16);
        NativeFontApi.cpf info;
        if (!TryGetFontMetrics(ft, out info))
        {
            return false;
        }
        string str = StringDecryptor.DecryptString("", 58806);
        if (!TryMeasureText(str, ft, info))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Itemizes and shapes the text but keeps only the overall status; the glyph buffers and
    /// positions are discarded.
    /// </summary>
    public static bool BuildFontGlyphs()
    {
        string str_to_shape = StringDecryptor.DecryptString("", 62047);
        NativeFontApi.cpd[] codes;
        if (!TryParseFontDescriptors(str_to_shape, out codes, false))
        {
            return false;
        }
        System.Drawing.Font font = new System.Drawing.Font(StringDecryptor.DecryptString("", 59478), 16);
        System.Collections.Generic.List<ushort[]> ret_buffers;
        System.Collections.Generic.List<int> ret_lengths;
        System.Collections.Generic.List<NativeFontApi.cpg[]> ret_positions;
        if (!SplitTextIntoRuns(str_to_shape, font, codes, out ret_buffers, out ret_lengths, out ret_positions))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Full pipeline: itemize with word breaking on, shape, place, lay out, read a table for the
    /// text, then draw into an image saved under file_name plus a fixed suffix. The order matters:
    /// ShapeAllRuns writes updated attp values back into codes, and these are what reach the
    /// drawing step.
    /// </summary>
    public static bool RenderTextImage(string file_name)
    {
        string str_to_shape = StringDecryptor.DecryptString("", 61974);
        NativeFontApi.cpd[] codes;
        if (!TryParseFontDescriptors(str_to_shape, out codes, true))
        {
            return false;
        }
        // The same italic 16-point font is used for shaping, placing, metrics and drawing, so
        // glyph data and drawing stay consistent.
        System.Drawing.Font font = new System.Drawing.Font(StringDecryptor.DecryptString("", 59782), 16, FontStyle.Italic);
        System.Collections.Generic.List<ushort[]> del_buffers;
        System.Collections.Generic.List<int> del_lengths;
        System.Collections.Generic.List<NativeFontApi.cpg[]> del_positions;
        if (!SplitTextIntoRuns(str_to_shape, font, codes, out del_buffers, out del_lengths, out del_positions))
        {
            return false;
        }
        // The lists from SplitTextIntoRuns and ShapeAllRuns are indexed by run number later, so
        // they line up only when every run succeeded; a failed run is skipped and would shift
        // later entries.
        System.Collections.Generic.List<int[]> caret_indexes;
        System.Collections.Generic.List<NativeFontApi.cph[]> lig_carets;
        System.Collections.Generic.List<NativeFontApi.cpi> attaches;
        if (!ShapeAllRuns(font, codes, del_buffers, del_lengths, del_positions, out caret_indexes, out lig_carets, out attaches))
        {
            return false;
        }
        NativeFontApi.cpf info;
        if (!TryGetFontMetrics(font, out info))
        {
            return false;
        }
        System.Collections.Generic.List<int> tmp_ox;
        System.Collections.Generic.List<int> tmp_oy;
        // Each run gets the origin x = 10 and y = info.alwf from the metrics for the layout step.
        tmp_ox = new System.Collections.Generic.List<int>(del_positions.Count);
        tmp_oy = new System.Collections.Generic.List<int>(del_positions.Count);
        for (int i = 0; i < del_positions.Count; i++)
        {
            tmp_ox.Add(10);
            tmp_oy.Add(info.alwf);
        }
        System.Collections.Generic.List<int[]> adjusted_axis;
        if (!LayoutRuns(del_positions, caret_indexes, del_lengths, tmp_ox, tmp_oy, out adjusted_axis))
        {
            return false;
        }
        NativeFontApi.cpj[] segments;
        // Reads data for the whole string using the first run's attp; only the status is used
        // afterwards.
        if (!TryReadFontTable(str_to_shape, str_to_shape.Length, codes[0].attp, out segments))
        {
            return false;
        }
        System.Collections.Generic.List<int> ox;
        System.Collections.Generic.List<int> oy;
        ox = new System.Collections.Generic.List<int>();
        oy = new System.Collections.Generic.List<int>();
        int lex = 30;
        int ley = 30;
        // Every run gets the same origin of (30, 30) for the drawing step.
        for (int i = 0; i < del_positions.Count; i++)
        {
            ox.Add(lex);
            oy.Add(ley);
        }
        System.Collections.Generic.List<NativeFontApi.cpe> lex_indexes;
        lex_indexes = new System.Collections.Generic.List<NativeFontApi.cpe>();
        // One attp per run, taken from codes after ShapeAllRuns updated them; the closing entry is
        // left out.
        for (int li = 0; li < codes.Length - 1; li++)
        {
            lex_indexes.Add(codes[li].attp);
        }
        NativeGdiApi.ClipRegion dl = default(NativeGdiApi.ClipRegion);
        if (!RenderGlyphsToBitmap(file_name, font, ox, oy, 0, dl, lex_indexes, null, 0, del_buffers, del_lengths, caret_indexes, adjusted_axis, lig_carets))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Calls alud with the text, starting with a zero handle. On 0x8000000A it creates handles and
    /// retries, up to 1000 times. Codes 0x80070006 and 1 are logged and end the loop. Any other
    /// nonzero code simply ends the loop, so the method returns false. If every retry fails, ret
    /// stays 0x8000000A and the result is false.
    /// </summary>
    public static bool TryMeasureText(string str, System.Drawing.Font ft, NativeFontApi.cpf info)
    {
        if (ft == null)
        {
            return false;
        }
        uint ret = 0;
        IntPtr gdilHandle = ft.ToHfont();
        IntPtr cache = IntPtr.Zero;
        IntPtr hemfdc = IntPtr.Zero;
        IntPtr savedHandle = IntPtr.Zero;
        IntPtr hoemf = IntPtr.Zero;
        // One output slot per UTF-16 unit of str.
        ushort[] buffer = new ushort[str.Length];
        int retry = 1000;
        while (retry > 0)
        {
            try
            {
                ret = 0;
                ret = NativeFontApi.alud(savedHandle, ref cache, str, str.Length, 0, buffer);
                if (ret != 0)
                {
                    if (ret == 0x8000000A)
                    {
                        throw new ArgumentException();
                    }
                    if (ret == 0x80070006)
                    {
                        throw new System.Exception();
                    }
                    if (ret == 1)
                    {
                        throw new System.Exception();
                    }
                }
            }
            catch (ArgumentException)
            {
                hemfdc = NativeGdiApi.alzb(IntPtr.Zero);
                savedHandle = NativeGdiApi.alzg(hemfdc);
                hoemf = NativeGdiApi.alze(savedHandle, gdilHandle);
                retry--;
                continue;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            break;
        }
        // The value alze returned on the retry path is handed back to alze before the handles are
        // passed to alzc; alzc runs even when the handles are still zero.
        if (hoemf != IntPtr.Zero)
        {
            NativeGdiApi.alze(savedHandle, hoemf);
        }
        NativeGdiApi.alzc(IntPtr.Zero, savedHandle);
        NativeGdiApi.alzc(IntPtr.Zero, hemfdc);
        // This method made the font handle with ToHfont, so it also passes it to alzf here.
        NativeGdiApi.alzf(gdilHandle);
        return ret == 0;
    }
    /// <summary>
    /// On success alug returns a pointer to an array of count pointers. Each pointer is marshalled
    /// into a cpk struct, so fonts has exactly count entries. On a nonzero status fonts stays null.
    /// </summary>
    public static bool TryEnumerateFontFamilies(out NativeFontApi.cpk[] fonts)
    {
        fonts = null;
        uint ret = 0;
        try
        {
            IntPtr buffer = IntPtr.Zero;
            int count = 0;
            ret = 0;
            ret = NativeFontApi.alug(ref buffer, ref count);
            if (ret != 0)
            {
                throw new System.Exception();
            }
            IntPtr[] pointers = new IntPtr[count];
            Marshal.Copy(buffer, pointers, 0, count);
            fonts = new NativeFontApi.cpk[count];
            for (int i = 0; i < count; i++)
            {
                NativeFontApi.cpk ffont;
                ffont = (NativeFontApi.cpk)Marshal.PtrToStructure(pointers[i], typeof(NativeFontApi.cpk));
                fonts[i] = ffont;
            }
        }
        catch (System.Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
        return ret == 0;
    }
    /// <summary>
    /// Calls aluf with the string and flag 1. Status 0 returns true and status 1 returns false. Any
    /// other status is logged and also returns false.
    /// </summary>
    public static bool ValidateFontName(string str)
    {
        uint ret = 0;
        try
        {
            ret = 0;
            ret = NativeFontApi.aluf(str, str.Length, 1);
            if ((ret != 0) && (ret != 1))
            {
                throw new Exception();
            }
        }
        catch (System.Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
        if (ret == 0)
        {
            return true;
        }
        if (ret == 1)
        {
            return false;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Cuts str into runs at consecutive entry offsets and shapes each run with one shared font
    /// handle, which is passed to alzf at the end. For example, offsets 0, 6, 14, 15 yield
    /// substrings of 6, 8 and 1 characters. Failed runs are skipped, and the result reflects only
    /// the last run's status.
    /// </summary>
    public static bool SplitTextIntoRuns(string str, System.Drawing.Font ft, NativeFontApi.cpd[] codes, out System.Collections.Generic.List<ushort[]> buffers, out System.Collections.Generic.List<int> lengths, out System.Collections.Generic.List<NativeFontApi.cpg[]> positions)
    {
        buffers = new System.Collections.Generic.List<ushort[]>();
        lengths = new System.Collections.Generic.List<int>();
        positions = new System.Collections.Generic.List<NativeFontApi.cpg[]>();
        if (ft == null)
        {
            return false;
        }
        bool func_ret = false;
        IntPtr gdilHandle;
        gdilHandle = ft.ToHfont();
        IntPtr savedHandle;
        savedHandle = IntPtr.Zero;
        for (int i = 0; i < codes.Length - 1; i++)
        {
            int len;
            // The closing entry supplies the end offset of the last run, which is why the loop
            // stops one short of codes.Length.
            len = codes[i + 1].alvi - codes[i].alvi;
            string oneStr;
            oneStr = str.Substring(codes[i].alvi, len);
            ushort[] buffer;
            ushort[] buffer_ot;
            NativeFontApi.cpg[] run_positions;
            // savedHandle is passed by reference, so a value set for one run is carried into the
            // next. buffer_ot is not kept.
            func_ret = ShapeRun(oneStr, len, ref gdilHandle, ref savedHandle, codes[i].attp, out buffer, out buffer_ot, out run_positions);
            if (func_ret)
            {
                buffers.Add(buffer);
                lengths.Add(buffer.Length);
                positions.Add(run_positions);
            }
        }
        NativeGdiApi.alzf(gdilHandle);
        return func_ret;
    }
    /// <summary>
    /// Shapes one run into glyph ids and positions. The starting capacity is len * 3 / 2 + 16, so a
    /// 10-character run gets 31 slots. On success the outputs are trimmed to the count the native
    /// call reports.
    /// </summary>
    private static bool ShapeRun(string txt, int len, ref IntPtr gdilHandle, ref IntPtr savedHandle, NativeFontApi.cpe index, out ushort[] buffer, out ushort[] buffer_ot, out NativeFontApi.cpg[] positions)
    {
        int tmpCount;
        tmpCount = len * 3 / 2 + 16;
        buffer = new ushort[tmpCount];
        positions = new NativeFontApi.cpg[tmpCount];
        buffer_ot = new ushort[len];
        IntPtr hemfdc = IntPtr.Zero;
        IntPtr dc = IntPtr.Zero;
        IntPtr hoemf = IntPtr.Zero;
        uint ret = 0;
        int retry = 1000;
        while (retry > 0)
        {
            try
            {
                int count = 0;
                ret = 0;
                ret = NativeFontApi.alue(dc, ref savedHandle, txt, len, tmpCount, ref index, buffer, buffer_ot, positions, ref count);
                if (ret != 0)
                {
                    if (ret == 0x8000000A)
                    {
                        throw new ArgumentException();
                    }
                    // For 0x8007000E the catch below doubles the buffer and positions capacity,
                    // for example 31 to 62; buffer_ot keeps its length.
                    if (ret == 0x8007000E)
                    {
                        throw new OutOfMemoryException();
                    }
                    // For this status the run is retried with attq cleared on the local copy of
                    // index; codes in the caller is left as it was.
                    if (ret == 0x80040200)
                    {
                        index.attq = 0;
                        retry--;
                        continue;
                    }
                    throw new Exception();
                }
                // Fresh arrays of exactly count glyphs replace the larger working arrays, so
                // callers can use Length as the glyph count.
                ushort[] tmpBuffer;
                tmpBuffer = new ushort[count];
                Array.Copy(buffer, tmpBuffer, count);
                buffer = tmpBuffer;
                ushort[] tmpBuffer_ot;
                tmpBuffer_ot = new ushort[len];
                Array.Copy(buffer_ot, tmpBuffer_ot, len);
                buffer_ot = tmpBuffer_ot;
                NativeFontApi.cpg[] tmpPositions;
                tmpPositions = new NativeFontApi.cpg[count];
                Array.Copy(positions, tmpPositions, count);
                positions = tmpPositions;
            }
            catch (ArgumentException)
            {
                hemfdc = NativeGdiApi.alzb(IntPtr.Zero);
                dc = NativeGdiApi.alzg(hemfdc);
                hoemf = NativeGdiApi.alze(dc, gdilHandle);
                retry--;
                continue;
            }
            catch (OutOfMemoryException)
            {
                tmpCount = buffer.Length * 2;
                buffer = new ushort[tmpCount];
                positions = new NativeFontApi.cpg[tmpCount];
                retry--;
                continue;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            break;
        }
        // Only handles created on the retry path are handed back here; gdilHandle belongs to the
        // caller and is not passed to alzf.
        if (hoemf != IntPtr.Zero)
        {
            NativeGdiApi.alze(dc, hoemf);
        }
        NativeGdiApi.alzc(IntPtr.Zero, dc);
        NativeGdiApi.alzc(IntPtr.Zero, hemfdc);
        return ret == 0;
    }
    /// <summary>
    /// Places every shaped run and collects caret indexes, ligature data and attach info per run.
    /// It assumes buffers, lengths and positions hold one entry per run, in the same order as
    /// codes.
    /// </summary>
    public static bool ShapeAllRuns(System.Drawing.Font ft, NativeFontApi.cpd[] codes, System.Collections.Generic.List<ushort[]> buffers, System.Collections.Generic.List<int> lengths, System.Collections.Generic.List<NativeFontApi.cpg[]> positions, out System.Collections.Generic.List<int[]> caret_indexes, out System.Collections.Generic.List<NativeFontApi.cph[]> lig_carets, out System.Collections.Generic.List<NativeFontApi.cpi> attaches)
    {
        caret_indexes = new System.Collections.Generic.List<int[]>();
        lig_carets = new System.Collections.Generic.List<NativeFontApi.cph[]>();
        attaches = new System.Collections.Generic.List<NativeFontApi.cpi>();
        if (ft == null)
        {
            return false;
        }
        bool func_ret = false;
        IntPtr gdilHandle;
        gdilHandle = ft.ToHfont();
        IntPtr savedHandle;
        savedHandle = IntPtr.Zero;
        for (int i = 0; i < codes.Length - 1; i++)
        {
            int[] caret_indexes_;
            NativeFontApi.cph[] lig_caret_info;
            NativeFontApi.cpi attach_info;
            NativeFontApi.cpe ii;
            ii = codes[i].attp;
            func_ret = PlaceRun(ref gdilHandle, ref savedHandle, buffers[i], lengths[i], positions[i], ref ii, out caret_indexes_, out lig_caret_info, out attach_info);
            if (func_ret)
            {
                // The attp changed by PlaceRun is written back only on success, so later steps see
                // the placed state for runs that succeeded.
                codes[i].attp = ii;
                caret_indexes.Add(caret_indexes_);
                lig_carets.Add(lig_caret_info);
                attaches.Add(attach_info);
            }
        }
        NativeGdiApi.alzf(gdilHandle);
        return func_ret;
    }
    /// <summary>
    /// Sets attv on index before the call and sizes both outputs to bLen glyphs. It retries only
    /// for 0x8000000A; any other nonzero status is logged and fails.
    /// </summary>
    private static bool PlaceRun(ref IntPtr gdilHandle, ref IntPtr savedHandle, ushort[] buffer, int bLen, NativeFontApi.cpg[] positions, ref NativeFontApi.cpe index, out int[] caret_indexes, out NativeFontApi.cph[] lig_carets, out NativeFontApi.cpi attaches)
    {
        index.attv = true;
        caret_indexes = new int[bLen];
        lig_carets = new NativeFontApi.cph[bLen];
        attaches = default(NativeFontApi.cpi);
        IntPtr hemfdc = IntPtr.Zero;
        IntPtr dc = IntPtr.Zero;
        IntPtr hoemf = IntPtr.Zero;
        uint ret = 0;
        int retry = 1000;
        while (retry > 0)
        {
            try
            {
                ret = 0;
                ret = NativeFontApi.aluh(dc, ref savedHandle, buffer, bLen, positions, ref index, caret_indexes, lig_carets, ref attaches);
                if (ret != 0)
                {
                    if (ret == 0x8000000A)
                    {
                        throw new ArgumentException();
                    }
                    throw new System.Exception();
                }
            }
            catch (ArgumentException)
            {
                hemfdc = NativeGdiApi.alzb(IntPtr.Zero);
                dc = NativeGdiApi.alzg(hemfdc);
                hoemf = NativeGdiApi.alze(dc, gdilHandle);
                retry--;
                continue;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            break;
        }
        if (hoemf != IntPtr.Zero)
        {
            NativeGdiApi.alze(dc, hoemf);
        }
        NativeGdiApi.alzc(IntPtr.Zero, dc);
        NativeGdiApi.alzc(IntPtr.Zero, hemfdc);
        return ret == 0;
    }
    /// <summary>
    /// Lays out each run at its own origin from ox and oy and collects the adjusted values. As in
    /// the other run loops, the result is the last run's status.
    /// </summary>
    public static bool LayoutRuns(System.Collections.Generic.List<NativeFontApi.cpg[]> positions, System.Collections.Generic.List<int[]> caret_indexes, System.Collections.Generic.List<int> lengths, System.Collections.Generic.List<int> ox, System.Collections.Generic.List<int> oy, out System.Collections.Generic.List<int[]> adjusted_axis)
    {
        adjusted_axis = new System.Collections.Generic.List<int[]>();
        bool func_ret = false;
        for (int i = 0; i < positions.Count; i++)
        {
            int[] run_adjusted_axis;
            func_ret = LayoutRun(positions[i], caret_indexes[i], lengths[i], ox[i], oy[i], out run_adjusted_axis);
            if (func_ret)
            {
                adjusted_axis.Add(run_adjusted_axis);
            }
        }
        return func_ret;
    }
    private static bool LayoutRun(NativeFontApi.cpg[] positions, int[] ins, int len, int ox, int oy, out int[] adjusted_axis)
    {
        // One adjusted value per glyph, filled by alui from the run's positions and caret indexes.
        adjusted_axis = new int[len];
        uint ret = 0;
        try
        {
            ret = 0;
            ret = NativeFontApi.alui(positions, ins, len, ox, oy, adjusted_axis);
        }
        catch (Exception)
        {
        }
        return ret == 0;
    }
    /// <summary>
    /// Allocates one segment per character before calling aluj; on a nonzero status segments is set
    /// to null so callers cannot use partial output.
    /// </summary>
    public static bool TryReadFontTable(string str, int bLen, NativeFontApi.cpe index, out NativeFontApi.cpj[] segments)
    {
        segments = new NativeFontApi.cpj[bLen];
        uint ret = 0;
        try
        {
            ret = 0;
            ret = NativeFontApi.aluj(str, bLen, index, segments);
            if (ret != 0)
            {
                segments = null;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
        return ret == 0;
    }
    /// <summary>
    /// Draws onto a 500 by 400 canvas through its device context. First alze receives the font
    /// handle and its return value is kept, then the colours black and yellow are passed to alzh
    /// and alzi. A fixed string is drawn through alzd with flag value 0x25, and then each run is
    /// drawn. The clip argument is replaced by a region covering the whole canvas.
    /// </summary>
    public static bool RenderGlyphsToBitmap(string path, System.Drawing.Font ft, System.Collections.Generic.List<int> ox, System.Collections.Generic.List<int> oy, uint alias_factor, NativeGdiApi.ClipRegion clip, System.Collections.Generic.List<NativeFontApi.cpe> indexes, string label, int labelLength, System.Collections.Generic.List<ushort[]> buffers, System.Collections.Generic.List<int> lengths, System.Collections.Generic.List<int[]> caret_indexes, System.Collections.Generic.List<int[]> adjusted_axis, System.Collections.Generic.List<NativeFontApi.cph[]> lig_carets)
    {
        bool func_ret = false;
        int w = 500;
        int h = 400;
        System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, w, h);
        clip = new NativeGdiApi.ClipRegion(rect);
        System.Drawing.Bitmap dib = null;
        System.Drawing.Graphics gfx = null;
        IntPtr dib_dc = IntPtr.Zero;
        CreateCanvas(ft, ref dib, w, h, ref gfx);
        dib_dc = gfx.GetHdc();
        IntPtr new_gdi_font = ft.ToHfont();
        IntPtr old_gdi_font = IntPtr.Zero;
        old_gdi_font = NativeGdiApi.alze(dib_dc, new_gdi_font);
        NativeGdiApi.alzh(dib_dc, System.Drawing.ColorTranslator.ToWin32(System.Drawing.Color.Black));
        NativeGdiApi.alzi(dib_dc, System.Drawing.ColorTranslator.ToWin32(System.Drawing.Color.Yellow));
        string str = StringDecryptor.DecryptString("", 60150);
        NativeGdiApi.ClipRegion dl_ = new NativeGdiApi.ClipRegion(rect);
        int stateFlag = 0x00000020 | 0x00000004 | 0x00000001;
        NativeGdiApi.alzd(dib_dc, str, str.Length, ref dl_, stateFlag);
        IntPtr cache = IntPtr.Zero;
        // Loops over indexes, so buffers, lengths, caret_indexes, adjusted_axis and lig_carets
        // must have at least as many entries; the result is the last run's status.
        for (int i = 0; i < indexes.Count; i++)
        {
            func_ret = DrawRun(dib_dc, cache, ox[i], oy[i], alias_factor, clip, indexes[i], label, labelLength, buffers[i], lengths[i], caret_indexes[i], adjusted_axis[i], lig_carets[i]);
        }
        if (old_gdi_font != IntPtr.Zero)
        {
            NativeGdiApi.alze(dib_dc, old_gdi_font);
        }
        // GDI+ requires ReleaseHdc before the Graphics or its bitmap is used again, so this must
        // come before saving.
        gfx.ReleaseHdc(dib_dc);
        SaveImage(dib, gfx, path);
        return func_ret;
    }
    /// <summary>
    /// Creates the bitmap and its Graphics through the ref parameters and fills the whole area with
    /// a solid colour as the background.
    /// </summary>
    private static void CreateCanvas(System.Drawing.Font ft, ref System.Drawing.Bitmap dib, int w, int h, ref System.Drawing.Graphics gfx)
    {
        int x = 0;
        int y = 0;
        int width = w;
        int height = h;
        System.Drawing.Rectangle dl = new System.Drawing.Rectangle(x, y, width, height);
        dib = new System.Drawing.Bitmap(w, h);
        gfx = System.Drawing.Graphics.FromImage(dib);
        gfx.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.MediumSeaGreen), dl);
    }
    private static void SaveImage(System.Drawing.Bitmap dib, System.Drawing.Graphics gfx, string path)
    {
        // The saved file name is path plus a fixed suffix.
        dib.Save(path + StringDecryptor.DecryptString("", 58968));
    }
    /// <summary>
    /// Passes the run's glyph buffer, caret indexes, adjusted values and ligature data to aluk,
    /// together with index and the device context. Returns true when the call reports status zero.
    /// </summary>
    private static bool DrawRun(IntPtr hdc, IntPtr gdiHandle, int ox, int oy, uint alias_factor, NativeGdiApi.ClipRegion clip, NativeFontApi.cpe index, string label, int labelLength, ushort[] buffer, int bLen, int[] caret_indexes, int[] adjusted_axis, NativeFontApi.cph[] lig_caret_info)
    {
        uint ret = 0;
        try
        {
            ret = 0;
            ret = NativeFontApi.aluk(hdc, ref gdiHandle, 0, 0, 0, null, index, System.IntPtr.Zero, 0, buffer, bLen, caret_indexes, adjusted_axis, lig_caret_info);
        }
        catch (System.Exception)
        {
        }
        return ret == 0;
    }
    /// <summary>
    /// Gets metrics for the font, making at most two attempts: first with a zero handle, then with
    /// created handles if the first returns 0x8000000A. If both attempts return that code, ret
    /// stays nonzero and the result is false.
    /// </summary>
    public static bool TryGetFontMetrics(System.Drawing.Font ft, out NativeFontApi.cpf info)
    {
        info = default(NativeFontApi.cpf);
        if (ft == null)
        {
            return false;
        }
        IntPtr gdilHandle = ft.ToHfont();
        IntPtr cache = IntPtr.Zero;
        IntPtr hemfdc = IntPtr.Zero;
        IntPtr savedHandle = IntPtr.Zero;
        IntPtr hoemf = IntPtr.Zero;
        uint ret = 0;
        // The struct carries its own size, which is set before the native call fills the rest.
        info.alwa = Marshal.SizeOf(typeof(NativeFontApi.cpf));
        int attempt = 0;
        while (attempt < 2)
        {
            try
            {
                ret = 0;
                ret = NativeFontApi.aluc(savedHandle, ref cache, ref info);
                if (ret != 0)
                {
                    if (ret == 0x8000000A)
                    {
                        throw new ArgumentException();
                    }
                    throw new Exception();
                }
            }
            catch (ArgumentException)
            {
                hemfdc = NativeGdiApi.alzb(IntPtr.Zero);
                savedHandle = NativeGdiApi.alzg(hemfdc);
                hoemf = NativeGdiApi.alze(savedHandle, gdilHandle);
                attempt++;
                continue;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            break;
        }
        if (hoemf != IntPtr.Zero)
        {
            NativeGdiApi.alze(savedHandle, hoemf);
        }
        NativeGdiApi.alzc(IntPtr.Zero, savedHandle);
        NativeGdiApi.alzc(IntPtr.Zero, hemfdc);
        NativeGdiApi.alzf(gdilHandle);
        return ret == 0;
    }
    /// <summary>
    /// Collects each run's attx.attg flag and has alub return two orderings for the runs. It then
    /// appends one slot holding the run count. For 5 entries there are 4 runs, and x[4] = y[4] = 4.
    /// </summary>
    public static bool TryBuildCharacterMap(string str, NativeFontApi.cpd[] cpd, out int[] x, out int[] y)
    {
        // The flags array has one slot per entry, so the closing entry's slot stays zero and is
        // not counted by alub.
        byte[] flags = new byte[cpd.Length];
        for (int i = 0; i < cpd.Length - 1; i++)
        {
            flags[i] = cpd[i].attp.attx.attg;
        }
        int[] tmp_x = new int[cpd.Length - 1];
        int[] tmp_y = new int[cpd.Length - 1];
        uint ret = 0;
        try
        {
            ret = 0;
            ret = NativeFontApi.alub(cpd.Length - 1, flags, tmp_x, tmp_y);
            if (ret != 0)
            {
                throw new Exception();
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
        // The copy happens even after a failed call, in which case the run slots stay zero and
        // only the final slot is set.
        x = new int[cpd.Length];
        Array.Copy(tmp_x, x, cpd.Length - 1);
        x[cpd.Length - 1] = cpd.Length - 1;
        y = new int[cpd.Length];
        Array.Copy(tmp_y, y, cpd.Length - 1);
        y[cpd.Length - 1] = cpd.Length - 1;
        return ret == 0;
    }
    /// <summary>
    /// Itemizes str, with state.attg set to 1 when wordBreak is requested. Capacity starts at 16
    /// and doubles on 0x8007000E, up to 1000 tries. Any other error is logged and leaves codes
    /// null.
    /// </summary>
    public static bool TryParseFontDescriptors(string str, out NativeFontApi.cpd[] codes, bool wordBreak)
    {
        codes = null;
        NativeFontApi.cpb control = default(NativeFontApi.cpb);
        NativeFontApi.cpc state = default(NativeFontApi.cpc);
        state.attg = (byte)(wordBreak ? 1 : 0);
        int count = 16;
        uint ret = 0;
        int retry = 1000;
        while (retry > 0)
        {
            // The array has count + 1 slots while alua is given count - 1, so there is spare room
            // past the reported items.
            NativeFontApi.cpd[] items = new NativeFontApi.cpd[count + 1];
            int itemCount = 0;
            try
            {
                ret = 0;
                ret = NativeFontApi.alua(str, str.Length, count - 1, ref control, ref state, items, ref itemCount);
                if (ret != 0)
                {
                    if (ret == 0x8007000E)
                    {
                        throw new OutOfMemoryException();
                    }
                    throw new Exception();
                }
                // One extra entry is kept so the closing offset is present; for 3 reported items,
                // codes has 4 entries.
                itemCount++;
                codes = new NativeFontApi.cpd[itemCount];
                Array.Copy(items, codes, itemCount);
            }
            catch (OutOfMemoryException)
            {
                count *= 2;
                retry--;
                continue;
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
            break;
        }
        return ret == 0;
    }
}
