/*
 * Splits a source string into lines that fit a box width and turns each line into an array of
 * glyph strings and positioning offsets, plus a start point per line, for writing as PDF text.
 * Every change of text, font, format or box size runs Relayout, which picks one of two paths.
 * Strings accepted by FontShapingChecks that contain right-to-left runs with glyph clusters are
 * itemized into script runs, given ligatures, split into lines, padded for justification and
 * reordered into visual order; all other text goes through word and character breaking. Both paths
 * fill the shared `lines` list, and the shaped path also keeps `items`, `lineStarts`, `shapedText`
 * and `lineExtraSpacing` for the later line-building calls. Several read methods change `format`
 * while they work and put the word spacing or alignment back before returning.
 */
using System;
using System.Drawing;
using System.Text;
using System.Collections.Generic;

using Font = Bytescout.PDF.Font;
using StringFormat = Bytescout.PDF.StringFormat;
using HorizontalAlign = Bytescout.PDF.HorizontalAlign;
using VerticalAlign = Bytescout.PDF.VerticalAlign;
using StandardFonts = Bytescout.PDF.StandardFonts;

/// <summary>
/// Splits text into lines that fit a box and prepares them for writing into PDF.
/// </summary>
internal class TextBlock2
{
    private const string Space = " ";
    private const string TabReplacement = "   ";
    /// <summary>
    /// Extra width per shaped line: it holds the leftover justification space after fillers, and
    /// ComputeWordSpacing turns that into an amount per space gap.
    /// </summary>
    private List<float> lineExtraSpacing;
    /// <summary>
    /// Item indices where each shaped line begins; the last entry is items.Count - 1, so line i
    /// covers items lineStarts[i] to lineStarts[i+1]-1 and there are lineStarts.Count - 1 lines.
    /// </summary>
    private List<int> lineStarts;
    /// <summary>
    /// Script runs over shapedText, each holding its start offset in CharPosition; the code treats
    /// the final entry as an end marker, so loops stop at Count - 1 and run text is read up to the
    /// next item's position.
    /// </summary>
    private List<ScriptNative.ScriptItem> items;
    /// <summary>
    /// Set on every Relayout from FontShapingChecks.IsStringAccepted and used to choose the line
    /// builder and origin routine; it stays true even when ShapeText returns false and plain
    /// breaking fills the lines.
    /// </summary>
    private bool useShaping;
    /// <summary>
    /// Working copy of sourceText that ligatures, whitespace normalization and filler insertion
    /// rewrite in place; each rewrite shifts the CharPosition of every later item by the change in
    /// length.
    /// </summary>
    private string shapedText;
    private string sourceText;
    private readonly List<string> lines;
    private Bytescout.PDF.Font font;
    private Bytescout.PDF.StringFormat format;
    /// <summary>
    /// Width is the line-break limit and height is used for vertical centering and bottom
    /// alignment; GetShapedLineOrigin can overwrite the width when autoSize is on and a line is
    /// right aligned.
    /// </summary>
    private SizeF boxSize;
    /// <summary>
    /// True when the box comes from the text rather than from the caller; it makes origins force
    /// left alignment for left-to-right text and turns off justification padding.
    /// </summary>
    private bool autoSize;

    /// <summary>
    /// Format for writing text
    /// </summary>
    public Bytescout.PDF.StringFormat Format
    {
        get => format;
        // Stores the result of value.Clone() cast with `as`, so a clone of another type leaves the
        // format null, then relays out with the new settings.
        set { format = value.Clone() as StringFormat; Relayout(); }
    }
    /// <summary>
    /// Number of lines
    /// </summary>
    public int LineCount => lines.Count;
    /// <summary>
    /// Font for writing text
    /// </summary>
    public Bytescout.PDF.Font TextFont
    {
        get => font;
        // Stores value.ShallowCopy() cast with `as` and relays out, since character widths and the
        // break points depend on the font.
        set { font = value.ShallowCopy() as Font; Relayout(); }
    }
    public SizeF BoxSize
    {
        get { return boxSize; }
        // An explicit size turns off autoSize before the relayout, so justification padding and
        // the caller's alignment take effect again.
        set { boxSize = value; autoSize = false; Relayout(); }
    }
    /// <summary>
    /// List.ToArray builds a new array on each call, so changing it does not change the layout.
    /// </summary>
    public string[] Lines => lines.ToArray();

    /// <summary>
    /// Builds an empty block with Helvetica 8 and a zero box; Relayout is not called here, so there
    /// are no lines until text is set.
    /// </summary>
    public TextBlock2()
    {
        lines = new List<string>();
        format = (new StringFormat());
        font = (new Font(StandardFonts.Helvetica, 8F, false, false));
        boxSize = (new SizeF(0, 0));
        autoSize = (true);
        sourceText = "";
    }
    /// <summary>
    /// Uses the given font and format objects as they are, without the copies made by the property
    /// setters, and lays out at once for the fixed box.
    /// </summary>
    public TextBlock2(string text, Font textFont, SizeF size, StringFormat stringFormat)
    {
        lines = new List<string>();
        format = (stringFormat);
        font = (textFont);
        boxSize = size;
        autoSize = (false);
        sourceText = (text);
        Relayout();
    }
    /// <summary>
    /// Derives a one-line box: width is the font bounding-box width times the character count and
    /// height is one text line; e.g. 5 characters with a bounding-box width of 600 give a width of
    /// 3000.
    /// </summary>
    public TextBlock2(string text, Font textFont, StringFormat stringFormat)
    {
        lines = new List<string>();
        format = (stringFormat);
        font = (textFont);
        int charCount = text.Length;
        if (FontShapingChecks.IsStringAccepted(text) && TextUtil.HasComplexChars(text))
        {
            // For shapeable strings with complex characters, the display length replaces the raw
            // UTF-16 length in that product.
            charCount = TextUtil.GetDisplayLength(text);
        }
        float width = font.Backend.BoundingBox.Width * charCount;
        float height = textFont.GetTextHeight();
        boxSize = (new SizeF(width, height));
        autoSize = (true);
        sourceText = (text);
        Relayout();
    }
    /// <summary>
    /// Set text from string without any formatting
    /// </summary>
    public void SetSourceText(string text)
    {
        // Replaces the text and recomputes the lines with the current font, format and box.
        sourceText = (text);
        Relayout();
    }
    /// <summary>
    /// Get all points from which the lines are written
    /// </summary>
    public PointF[] GetLineOrigins()
    {
        // Each origin comes from GetLineOrigin, which can switch the shared format to left
        // alignment as a side effect when autoSize is on.
        PointF[] origins = new PointF[lines.Count];
        for (int lineIndex = 0; lineIndex < lines.Count; ++lineIndex)
        {
            origins[lineIndex] = GetLineOrigin(lineIndex);
        }
        return origins;
    }
    /// <summary>
    /// Count spaces in string
    /// </summary>
    public static int CountWords(string text)
    {
        // Counts space characters: each found space moves pos onto it, so the next search starts
        // after it; e.g. "a b c" gives 2, "a  b" gives 2 and a string without spaces gives 0.
        int count = 0;
        for (int pos = 0; pos < text.Length; ++pos)
        {
            int spaceIndex = text.IndexOf(' ', pos);
            if (spaceIndex != -1)
            {
                // A space in the last position ends the count early because no text can follow it.
                if (spaceIndex == text.Length - 1)
                {
                    ++count;
                    return count;
                }
                ++count;
                pos = spaceIndex;
            }
        }
        return count;
    }
    /// <summary>
    /// Get objects for writing a line into pdf
    /// </summary>
    public object[] GetLineObjects(int lineIndex)
    {
        // lineIndex must be within lines; the shaped builder is chosen whenever useShaping is set,
        // and it reads lineExtraSpacing.
        return useShaping ? BuildJustifiedLine(lineIndex) : BuildPlainLine(lineIndex);
    }
    /// <summary>
    /// Return length in pt of text string
    /// </summary>
    private float MeasureText(string text)
    {
        // In shaping mode, marks are removed from complex text before measuring, so combining
        // marks that sit on a base character add no width.
        if (useShaping)
        {
            if (TextUtil.HasComplexChars(text))
            {
                text = TextUtil.RemoveMarks(text);
            }
        }
        return MeasureRaw(text);
    }
    /// <summary>
    /// Calculate point from which the line is written
    /// </summary>
    private PointF GetLineOrigin(int lineIndex)
    {
        // With autoSize on and left-to-right direction, the format's alignment is set to Left and
        // is not restored, because the box has no free width to align in.
        if (autoSize && !format.DirectionRightToLeft)
        {
            if (format.HorizontalAlign != HorizontalAlign.Left)
                format.HorizontalAlign = HorizontalAlign.Left;
        }
        return useShaping ? GetShapedLineOrigin(lineIndex) : GetPlainLineOrigin(lineIndex);
    }
    /// <summary>
    /// Splits the source text into lines
    /// </summary>
    private void Relayout()
    {
        // Falls back to word and character breaking when the string is not accepted for shaping or
        // ShapeText reports that shaping does not apply.
        useShaping = FontShapingChecks.IsStringAccepted(sourceText);
        if (useShaping && ShapeText())
            return;
        BreakPlainText();
    }
    /// <summary>
    /// Create objects for a line without shaping
    /// </summary>
    public object[] BuildPlainLine(int lineIndex)
    {
        // Produces [word, gap, word, gap, ..., word], wordCount * 2 + 1 slots, with each gap a
        // positioning offset; the format's word spacing is raised only while this line is built.
        float savedWordSpacing = format.WordSpacing;
        string line = lines[lineIndex];
        int wordCount = CountWords(line);
        // Justification stretches every line except the last one of a multi-line block; e.g. a 200
        // wide box, a 170 wide line and 3 spaces add 10 to each gap.
        if (lines.Count == 1 || lineIndex != lines.Count - 1)
        {
            if (format.HorizontalAlign == HorizontalAlign.Justify)
            {
                format.WordSpacing += (boxSize.Width - MeasureText(line)) / wordCount;
            }
        }
        object[] result;
        // Without word spacing the whole line goes out as one glyph string and needs no offsets.
        if (format.WordSpacing == 0)
        {
            result = new object[1];
            result[0] = font.Backend.CreateGlyphString(line);
        }
        else
        {
            result = new object[wordCount * 2 + 1];
            int wordIndex = 0;
            for (int pos = 0; pos < line.Length; ++pos)
            {
                int spaceIndex = line.IndexOf(' ', pos);
                if (spaceIndex != -1)
                {
                    PutGlyphString(result, wordIndex * 2, line.Substring(pos, spaceIndex - pos));
                    // Each gap is the word spacing plus the width of one space, converted to a
                    // text-space offset.
                    PutSpacing(result, wordIndex * 2, format.WordSpacing + font.GetTextWidth(" "));
                    ++wordIndex;
                    pos = spaceIndex;
                    // For a line ending in a space, the slot after the last gap gets an empty
                    // string so the array has no null element at its end.
                    if (pos == line.Length - 1)
                        result[wordIndex * 2] = new PdfString("", false);
                }
                else
                {
                    PutGlyphString(result, wordIndex * 2, line.Substring(pos, line.Length - pos));
                    pos = line.Length;
                }
            }
        }
        // Restores the caller's word spacing so the justification adjustment does not carry over
        // to other lines.
        format.WordSpacing = savedWordSpacing;
        return result;
    }
    /// <summary>
    /// Write a glyph string to the given position
    /// </summary>
    private void PutGlyphString(object[] target, int index, string text)
    {
        // Falls back to a "?" string when the font backend returns null for the text.
        target[index] = font.Backend.CreateGlyphString(text);
        if (target[index] != null)
        {
            return;
        }
        target[index] = new PdfString("?", false);
    }
    /// <summary>
    /// Store spacing offset after the element
    /// </summary>
    private void PutSpacing(object[] target, int index, float spacing)
    {
        // The offset goes into the slot right after the glyph string at index, matching the
        // word-gap-word layout.
        target[index + 1] = ToTextSpaceOffset(spacing);
    }
    /// <summary>
    /// Return width in pt of string
    /// </summary>
    private float MeasureRaw(string text)
    {
        // Width = (glyph width + character spacing per gap between characters + word spacing per
        // space) scaled by the percentage Scaling; e.g. glyph width 50, 11 characters at spacing
        // 1, 2 spaces at spacing 3 and scaling 100 give 66.
        return (font.GetTextWidth(text) + format.CharacterSpacing * (text.Length - 1) + CountWords(text) * format.WordSpacing) * format.Scaling / 100;
    }
    /// <summary>
    /// Return point from which the line is written
    /// </summary>
    private PointF GetPlainLineOrigin(int lineIndex)
    {
        // Trimming keeps leading and trailing spaces out of the width used for centering and right
        // alignment.
        string line = lines[lineIndex].Trim();
        float x = 0;
        // The first baseline starts at (1 - Leading) times the line height; e.g. with Leading 1 it
        // starts at 0.
        float y = (1 - (format.Leading)) * (font.GetTextHeight());
        PointF origin = new PointF(x, y);
        if (format.HorizontalAlign == HorizontalAlign.Center)
        {
            origin.X += (boxSize.Width - MeasureText(line)) / 2;
        }
        if (format.HorizontalAlign == HorizontalAlign.Right)
        {
            origin.X += (boxSize.Width - MeasureText(line));
        }
        if (format.VerticalAlign == VerticalAlign.Top)
        {
            origin.Y += (lineIndex * format.Leading * font.GetTextHeight());
        }
        if (format.VerticalAlign == VerticalAlign.Center)
        {
            // Centers the n lines around half the box height; the offset (lineIndex - n) * leading
            // * height / 2 moves earlier lines up by half a line step per line.
            origin.Y += ((boxSize.Height / 2) + (lineIndex - lines.Count) * format.Leading * font.GetTextHeight() / 2);
        }
        if (format.VerticalAlign == VerticalAlign.Bottom)
        {
            origin.Y += (boxSize.Height) + (lineIndex - lines.Count) * format.Leading * font.GetTextHeight();
        }
        return origin;
    }
    /// <summary>
    /// Commits a line that fits and returns an empty string; a wider line is cut by characters, and
    /// the uncommitted tail is returned for the caller to keep building on.
    /// </summary>
    private string AddLineIfFits(string line)
    {
        if (MeasureText(line) <= boxSize.Width)
        {
            lines.Add(line);
            return string.Empty;
        }
        return SplitByChars(line);
    }
    /// <summary>
    /// Greedy cut by single-character widths from GetCharWidth, so character spacing and scaling
    /// are not counted here; e.g. a width of 10 and 4-wide characters turn "abcde" into lines "ab"
    /// and "cd" and return "e".
    /// </summary>
    private string SplitByChars(string text)
    {
        string current = string.Empty;
        float currentWidth = 0;
        for (int index = 0; index < text.Length; ++index)
        {
            float charWidth = font.GetCharWidth(text[index]);
            if (currentWidth + charWidth > boxSize.Width)
            {
                // The empty check keeps a character wider than the box on its own piece instead of
                // producing an empty line.
                if (current != string.Empty)
                {
                    lines.Add(current);
                    current = string.Empty;
                    currentWidth = 0;
                }
            }
            current += text[index];
            currentWidth += charWidth;
        }
        return current;
    }
    /// <summary>
    /// Scans sourceText one character at a time: spaces and tabs end the current word, CR or LF end
    /// the current line, and every other character extends the word.
    /// </summary>
    private void BreakPlainText()
    {
        string text = sourceText;
        lines.Clear();
        string line = string.Empty, word = string.Empty;
        int pos = 0;
        while (pos < text.Length)
        {
            if (text[pos] == ' ' || text[pos] == '\t')
            {
                AppendWhitespace(text, ref line, ref word, pos);
            }
            else if (text[pos] == '\r' || text[pos] == '\n')
            {
                HandleLineBreak(text, ref line, ref word, ref pos);
            }
            else
            {
                word += text[pos];
            }
            ++pos;
        }
        FlushWord(ref line, ref word);
        // After the last word is flushed, whatever tail is still open becomes the final line even
        // if it came from a character split.
        line = AddLineIfFits(line);
        if (line == string.Empty)
        { return; }
        lines.Add(line);
    }
    private void AppendWhitespace(string text, ref string line, ref string word, int pos)
    {
        FlushWord(ref line, ref word);
        // Tabs are kept as tab characters on this path; only the shaped path replaces them.
        line += text[pos] == ' ' ? " " : "\t";
    }
    private void HandleLineBreak(string text, ref string line, ref string word, ref int pos)
    {
        // Commits the open line at a break; an empty line that measures within the box is also
        // committed, which keeps blank lines.
        FlushWord(ref line, ref word);
        line = AddLineIfFits(line);
        if (line != string.Empty)
        {
            lines.Add(line);
        }
        // Stops at a break in the last position so the CRLF check does not read past the end.
        if (pos == text.Length - 1)
        {
            return;
        }
        // For CRLF, pos is advanced here and again by the caller's loop, so the pair counts as one
        // break.
        if (text[pos] == '\r' && text[pos + 1] == '\n')
        {
            ++pos;
        }
    }
    private void FlushWord(ref string line, ref string word)
    {
        // If the word no longer fits after the current line, the line is committed first, possibly
        // cut by characters, and any tail stays in front of the word; a tail of exactly "..." is
        // dropped.
        if (MeasureText(line) + MeasureText(word) > boxSize.Width)
        {
            if (line != string.Empty)
            {
                line = AddLineIfFits(line);
                if (line == "...")
                    line = "";
            }
        }
        line += word;
        word = string.Empty;
        // A word that is still too wide on a fresh line is cut by characters, and its last piece
        // stays open for the following text.
        if (MeasureText(line) > boxSize.Width)
        {
            line = AddLineIfFits(line);
        }
    }
    /// <summary>
    /// Shaped-path counterpart of BuildPlainLine: left-to-right lines use word gaps, right-to-left
    /// lines without complex characters use gaps built from lineExtraSpacing, and right-to-left
    /// complex lines get one slot per character so marks can be placed over their base.
    /// </summary>
    public object[] BuildJustifiedLine(int lineIndex)
    {
        float savedWordSpacing = format.WordSpacing;
        string line = lines[lineIndex].TrimEnd();
        int wordCount = CountWords(line);
        if (lines.Count == 1 || lineIndex != lines.Count - 1)
        {
            if (format.HorizontalAlign == HorizontalAlign.Justify)
                format.WordSpacing += lineExtraSpacing[lineIndex];
        }
        // Any kind other than LeftToRight, including mixed text, is treated as right-to-left.
        bool isRightToLeft = TextUtil.GetTextKind(line) != TextUtil.CharKind.LeftToRight;
        bool hasComplexChars = TextUtil.HasComplexChars(line);
        float[] widths, offsets;
        ComputeMarkOffsets(line, isRightToLeft, hasComplexChars, out widths, out offsets);

        object[] result;
        if (format.WordSpacing == 0 && (!isRightToLeft || !hasComplexChars))
        {
            result = new object[1];
            result[0] = font.Backend.CreateGlyphString(line);
        }
        else
        {
            // Per-character layout needs one glyph slot per non-space character; e.g. "ab cd" with
            // 5 characters and 1 space gives 4 slots and an array of 7.
            if (!isRightToLeft || !hasComplexChars)
                result = new object[wordCount * 2 + 1];
            else
                result = new object[(line.Length - 1 - wordCount) * 2 + 1];
            int slot = 0;
            for (int pos = 0; pos < line.Length; ++pos)
            {
                int spaceIndex = line.IndexOf(' ', pos);
                if (spaceIndex != -1)
                {
                    if (!isRightToLeft)
                    {
                        PutGlyphString(result, slot * 2, line.Substring(pos, spaceIndex - pos));
                        PutSpacing(result, slot * 2, (format.WordSpacing + font.GetTextWidth(" ")));
                    }
                    else
                    {
                        if (!hasComplexChars)
                        {
                            PutGlyphString(result, slot * 2, line.Substring(pos, spaceIndex - pos));
                            PutSpacing(result, slot * 2, (lineExtraSpacing[lineIndex] + font.GetTextWidth(" ")));
                        }
                        else
                        {
                            // Each character takes its own slot; the final decrement offsets the
                            // ++slot after the branch so the next word starts in the next free
                            // slot.
                            for (int charIndex = pos; charIndex < spaceIndex; ++charIndex)
                            {
                                PutShapedChar(lineIndex, line, widths, offsets, result, slot, charIndex, spaceIndex - 1);
                                ++slot;
                            }
                            --slot;
                        }
                    }
                    ++slot;
                    pos = spaceIndex;
                    if (pos == line.Length - 1)
                        result[slot * 2] = new PdfString("", false);
                }
                else
                {
                    if (!isRightToLeft)
                        PutGlyphString(result, slot * 2, line.Substring(pos, line.Length - pos));
                    else
                    {
                        if (!hasComplexChars)
                            PutGlyphString(result, slot * 2, line.Substring(pos, line.Length - pos));
                        else
                        {
                            for (int charIndex = pos; charIndex < line.Length; ++charIndex)
                            {
                                PutShapedChar(lineIndex, line, widths, offsets, result, slot, charIndex, line.Length - 1);
                                ++slot;
                            }
                            --slot;
                        }
                    }
                    pos = line.Length;
                }
            }
        }
        format.WordSpacing = savedWordSpacing;
        return result;
    }
    /// <summary>
    /// Only right-to-left lines with complex characters get mark data; for each character the width
    /// is stored, and each combining mark gets an offset that pulls it back over the last base
    /// character.
    /// </summary>
    private void ComputeMarkOffsets(string text, bool isRightToLeft, bool hasComplexChars, out float[] widths, out float[] offsets)
    {
        if (!isRightToLeft || !hasComplexChars)
        {
            widths = offsets = null;
            return;
        }
        widths = new float[text.Length];
        offsets = new float[text.Length];
        float baseWidth = 0;
        for (int index = 0; index < text.Length; ++index)
        {
            offsets[index] = 0;
            widths[index] = font.GetCharWidth(text[index]);
            if (!TextUtil.IsCombiningMark(text[index]))
                baseWidth = widths[index];
            else
            {
                if (widths[index] == 0)
                {
                    // A zero-width mark is moved back by 5/6 of the base width; e.g. a base width
                    // of 600 gives -500.
                    offsets[index] = -(baseWidth + baseWidth * 2 / 3) / 2;
                }
                else
                {
                    // A mark with width is centered on the base, e.g. base 600 and mark 200 give
                    // -400, and its width is negated so later steps can tell marks (non-positive
                    // width) from bases.
                    offsets[index] = -(baseWidth + widths[index]) / 2;
                    widths[index] *= -1;
                }
            }
        }
    }
    /// <summary>
    /// Writes one character and picks the offset after it from whether it and the next character
    /// are bases (positive width) or marks, so marks overlap the preceding base while bases advance
    /// normally.
    /// </summary>
    private void PutShapedChar(int lineIndex, string line, float[] widths, float[] offsets, object[] target, int slot, int charIndex, int lastIndex)
    {
        string glyph = new string(new char[] { line[charIndex] });
        PutGlyphString(target, slot * 2, glyph);
        if (charIndex != lastIndex)
        {
            if (widths[charIndex] > 0)
            {
                if (widths[charIndex + 1] > 0)
                {
                    PutSpacing(target, slot * 2, 0);
                }
                else
                {
                    // Base followed by a mark: the mark's own offset moves the pen back before the
                    // mark is drawn.
                    PutSpacing(target, slot * 2, offsets[charIndex + 1]);
                }
            }
            else
            {
                if (widths[charIndex + 1] > 0)
                {
                    // Mark followed by a base: undoes the mark's offset and its negative width to
                    // return to the end of the base.
                    PutSpacing(target, slot * 2, -offsets[charIndex] + widths[charIndex]);
                }
                else
                {
                    // Mark followed by another mark: returns past the last base width and both
                    // offsets so the second mark is placed over the same base.
                    float previousWidth = FindLastPositiveWidth(widths, charIndex);
                    PutSpacing(target, slot * 2, -previousWidth - offsets[charIndex] * 2 + offsets[charIndex + 1] + widths[charIndex]);
                }
            }
        }
        else
        {
            // At the end of a word that is not the end of the line, the gap is one space plus the
            // line's extra spacing, corrected for a trailing mark.
            if (lastIndex != line.Length - 1)
            {
                if (widths[charIndex] > 0)
                {
                    PutSpacing(target, slot * 2, lineExtraSpacing[lineIndex] + font.GetTextWidth(" "));
                }
                else
                {
                    PutSpacing(target, slot * 2, ((-offsets[charIndex] + widths[charIndex]) + lineExtraSpacing[lineIndex] + font.GetTextWidth(" ")));
                }
            }
        }
    }
    /// <summary>
    /// Calculate parameter for text positioning operator
    /// </summary>
    private float ToTextSpaceOffset(float spacing)
    {
        // PDF TJ numbers are thousandths of a text-space unit and are subtracted from the
        // position, so spacing is negated and scaled by 1000 / font size; e.g. spacing 3 at size
        // 12 gives -250.
        return (float)(-spacing * 1000.0f / font.Size);
    }
    /// <summary>
    /// Searches backward from startIndex, including it, for the nearest base character width;
    /// returns 0 when there is none.
    /// </summary>
    private float FindLastPositiveWidth(float[] widths, int startIndex)
    {
        float width = 0;
        for (int index = startIndex; index >= 0; --index)
        {
            if (widths[index] > 0)
            {
                width = widths[index];
                break;
            }
        }
        return width;
    }
    private PointF GetShapedLineOrigin(int lineIndex)
    {
        // Right-to-left direction forces right alignment except for justified lines other than the
        // last; the caller's alignment is put back at the end.
        HorizontalAlign savedAlign = format.HorizontalAlign;
        if (format.DirectionRightToLeft)
        {
            if (format.HorizontalAlign != HorizontalAlign.Justify || lineIndex == lines.Count - 1)
                format.HorizontalAlign = HorizontalAlign.Right;
        }
        string line = lines[lineIndex].Trim();
        PointF origin = new PointF(0, (1 - (format.Leading)) * (font.GetTextHeight()));
        if (autoSize && format.HorizontalAlign == HorizontalAlign.Right)
        {
            boxSize.Width = MeasureText(line);
            origin.X -= (boxSize.Width);
        }
        if (format.HorizontalAlign == HorizontalAlign.Center)
        {
            origin.X += (boxSize.Width - MeasureText(line)) / 2;
        }
        if (format.HorizontalAlign == HorizontalAlign.Right)
        {
            origin.X += (boxSize.Width - MeasureText(line));
        }
        if (format.VerticalAlign == VerticalAlign.Top)
        {
            origin.Y += (lineIndex * format.Leading * font.GetTextHeight());
        }
        if (format.VerticalAlign == VerticalAlign.Center)
        {
            origin.Y += ((boxSize.Height / 2) + (lineIndex - lines.Count) * format.Leading * font.GetTextHeight() / 2);
        }
        if (format.VerticalAlign == VerticalAlign.Bottom)
        {
            origin.Y += (boxSize.Height) + (lineIndex - lines.Count) * format.Leading * font.GetTextHeight();
        }
        format.HorizontalAlign = savedAlign;
        return origin;
    }
    /// <summary>
    /// Justification runs first because it can insert filler characters, which rewrites shapedText
    /// and moves item positions that the line slice below reads.
    /// </summary>
    private string BuildShapedLine(int lineIndex)
    {
        ComputeLineExtraSpace(lineIndex);
        int itemCount = lineStarts[lineIndex + 1] - lineStarts[lineIndex];
        string lineText = shapedText.Substring(items[lineStarts[lineIndex]].CharPosition, items[lineStarts[lineIndex + 1]].CharPosition - items[lineStarts[lineIndex]].CharPosition);
        // The extra item is the following line's first item, which serves as the end marker for
        // the copied runs.
        itemCount++;
        ScriptNative.ScriptItem[] lineItems;
        int[] visualOrder;
        // If no visual order can be built, the line is returned in logical order.
        if (!PrepareLineItems(itemCount, lineIndex, lineText, out lineItems, out visualOrder))
            return lineText;
        return ReorderLine(itemCount, lineText, lineItems, visualOrder);
    }
    private void ComputeLineExtraSpace(int lineIndex)
    {
        ResetExtraSpacing(lineIndex);
        if (lineIndex == lineStarts.Count - 2)
            return;
        if (format.HorizontalAlign != HorizontalAlign.Justify)
            return;
        if (autoSize)
            return;
        // Left-to-right text is stretched with spaces and right-to-left text with the kashida
        // character.
        char filler = ' ';
        if (format.DirectionRightToLeft)
            filler = 'ـ';
        int firstItem = lineStarts[lineIndex];
        int lastItem = lineStarts[lineIndex + 1] - 1;
        float extraSpace;
        DistributeExtraSpace(filler, firstItem, lastItem, out extraSpace);
        // A second pass measures the line again with the fillers already inserted and can add more
        // into what remains; the leftover of that pass is stored.
        if (extraSpace != 0)
        {
            DistributeExtraSpace(filler, firstItem, lastItem, out extraSpace);
        }
        lineExtraSpacing[lineIndex] = extraSpace;
    }
    private void DistributeExtraSpace(char filler, int firstItem, int lastItem, out float extraSpace)
    {
        // Extra space is the box width minus the line's current width; InsertFillers lowers it by
        // the width of the fillers it inserts.
        string text = shapedText.Substring(items[firstItem].CharPosition, items[lastItem + 1].CharPosition - items[firstItem].CharPosition);
        float textWidth = MeasureText(text);
        float stretchableWidth = GetStretchableWidth(firstItem, lastItem, textWidth);
        extraSpace = boxSize.Width - textWidth;
        InsertFillers(filler, firstItem, lastItem, ref extraSpace, stretchableWidth);
    }
    /// <summary>
    /// Subtracts the width of every item that cannot take the filler, leaving the width of the runs
    /// that can be stretched.
    /// </summary>
    private float GetStretchableWidth(int firstItem, int lastItem, float totalWidth)
    {
        float width = totalWidth;
        char filler = ' ';
        if (format.DirectionRightToLeft)
            filler = 'ـ';
        for (int itemIndex = firstItem; itemIndex <= lastItem; ++itemIndex)
        {
            if (IsFillableItem(filler, itemIndex)) continue;
            int charCount;
            string itemText = GetItemText(itemIndex, out charCount);
            width -= MeasureText(itemText);
        }
        return width;
    }
    private void ResetExtraSpacing(int lineIndex)
    {
        if (lineIndex != 0)
            return;
        if (lineExtraSpacing != null)
        {
            lineExtraSpacing.Clear();
        }
        else
        {
            lineExtraSpacing = new List<float>(lineStarts.Count - 1);
        }
        for (int index = 0; index < lineStarts.Count - 1; ++index)
        {
            lineExtraSpacing.Add(0);
        }
    }
    /// <summary>
    /// Gives each fillable run a share of the extra space in proportion to its width and inserts as
    /// many whole fillers as fit; e.g. extra 30 and a run 60 wide out of 120 stretchable give 15,
    /// which with a filler 4 wide is 3 fillers using 12.
    /// </summary>
    private void InsertFillers(char filler, int firstItem, int lastItem, ref float extraSpace, float stretchableWidth)
    {
        float fillerWidth = font.GetCharWidth(filler);
        float usedSpace = 0;
        for (int itemIndex = firstItem; itemIndex <= lastItem; ++itemIndex)
        {
            if (!IsFillableItem(filler, itemIndex)) continue;
            int charCount;
            string itemText = GetItemText(itemIndex, out charCount);
            float share = MeasureText(itemText) / stretchableWidth;
            // A ratio above 1 is inverted so a run never claims more than the whole extra space.
            if (share > 1) share = 1 / share;
            float itemSpace = extraSpace * share;
            // Runs whose share is narrower than one filler, or that have no valid insertion point,
            // are skipped.
            if (itemSpace < fillerWidth) continue;
            bool[] slots;
            int slotCount;
            FindFillerSlots(filler, charCount, itemText, out slots, out slotCount);
            if (slotCount == 0) continue;
            int fillerCount = (int)Math.Floor(itemSpace / fillerWidth);
            usedSpace += fillerCount * fillerWidth;
            InsertFillerChars(itemIndex, charCount, itemText, filler, slotCount, fillerCount, slots);
        }
        extraSpace = extraSpace - usedSpace;
    }
    /// <summary>
    /// Spaces go only into runs that are not right-to-left and kashidas only into right-to-left
    /// runs; any other filler is never accepted.
    /// </summary>
    private bool IsFillableItem(char filler, int itemIndex)
    {
        switch (filler)
        {
            case ' ':
                return !IsRightToLeftRun(itemIndex);
            case 'ـ':
                return IsRightToLeftRun(itemIndex);
            default:
                return false;
        }
    }
    /// <summary>
    /// A run counts as right-to-left only if its analysis says so and its text is classified as
    /// RightToLeft.
    /// </summary>
    private bool IsRightToLeftRun(int itemIndex)
    {
        ScriptNative.ScriptItem item = items[itemIndex];
        ScriptNative.ScriptAnalysis analysis = item.Analysis;
        if (!analysis.IsRightToLeft && !analysis.IsLayoutRightToLeft)
            return false;
        int charCount;
        string itemText = GetItemText(itemIndex, out charCount);
        if (TextUtil.GetTextKind(itemText) != TextUtil.CharKind.RightToLeft)
            return false;
        return true;
    }
    private void InsertFillerChars(int itemIndex, int charCount, string itemText, char filler, int slotCount, int fillerCount, bool[] slots)
    {
        // Splits the fillers over the slots, splices the filled run back into shapedText,
        // registers the filler with the font backend and moves every later item by the growth in
        // length.
        int[] counts = SpreadFillers(slotCount, ref fillerCount, slots);
        string filled = InsertAtSlots(itemText, filler, counts);
        shapedText = shapedText.Substring(0, items[itemIndex].CharPosition) + filled + shapedText.Substring(items[itemIndex + 1].CharPosition);
        font.Backend.RegisterText(new string(new char[] { filler }));
        ShiftItemPositions(itemIndex, charCount, filled.Length);
    }
    private void FindFillerSlots(char filler, int charCount, string itemText, out bool[] slots, out int slotCount)
    {
        slots = null;
        slotCount = 0;
        switch (filler)
        {
            case ' ':
                FindSpaceSlots(charCount, itemText, out slots, out slotCount);
                return;
            case 'ـ':
                FindKashidaSlots(charCount, itemText, out slots, out slotCount);
                return;
            default:
                return;
        }
    }
    /// <summary>
    /// A slot is a whitespace character followed by a non-whitespace one, so fillers widen the last
    /// space before each word; e.g. "a  b c" has slots at 2 and 4.
    /// </summary>
    private void FindSpaceSlots(int charCount, string text, out bool[] slots, out int slotCount)
    {
        slotCount = 0;
        bool[] found = new bool[charCount];
        for (int index = 0; index < charCount - 1; ++index)
        {
            if (char.IsWhiteSpace(text[index]))
            {
                if (!char.IsWhiteSpace(text[index + 1]))
                {
                    found[index] = true;
                    slotCount += 1;
                }
            }
        }
        slots = found;
    }
    /// <summary>
    /// A slot lies between a character that can join the next one and a following character that
    /// can join the previous one.
    /// </summary>
    private void FindKashidaSlots(int charCount, string text, out bool[] slots, out int slotCount)
    {
        slotCount = 0;
        bool[] found = new bool[charCount];
        for (int index = 0; index < charCount - 1; ++index)
        {
            if (CharClassifier2.CanJoinNext(text[index]))
            {
                if (CharClassifier2.CanJoinPrevious(text[index + 1]))
                {
                    found[index] = true;
                    slotCount += 1;
                }
            }
        }
        slots = found;
    }
    /// <summary>
    /// pos tracks where the current original character sits in the growing result; fillers are
    /// inserted right after it; e.g. "a b" with counts [0,2,0] and filler '_' gives "a __b".
    /// </summary>
    private string InsertAtSlots(string text, char filler, int[] counts)
    {
        string result = text;
        int pos = 0;
        for (int index = 0; index < counts.Length; ++index)
        {
            if (counts[index] != 0)
            {
                result = result.Insert(pos + 1, Repeat(filler, counts[index]));
                pos += counts[index];
            }
            pos++;
        }
        return result;
    }
    /// <summary>
    /// Hands out fillers in rounds: round step gives step * remaining / slotCount fillers to every
    /// step-th slot; e.g. 7 fillers on 3 slots give 2 each, then round 3 gives the last one to the
    /// first slot, for 3, 2, 2.
    /// </summary>
    private int[] SpreadFillers(int slotCount, ref int fillerCount, bool[] slots)
    {
        int[] counts = new int[slots.Length];
        int step = 1;
        int perSlot = step * fillerCount / slotCount;
        while (fillerCount != 0)
        {
            if (perSlot != 0)
            {
                int slotIndex = 0;
                for (int index = 0; index < counts.Length; ++index)
                {
                    if (slots[index])
                    {
                        if (slotIndex == 0)
                            counts[index] += perSlot;
                        ++slotIndex;
                        if (slotIndex == step)
                            slotIndex = 0;
                    }
                }
                fillerCount = fillerCount - (perSlot * slotCount / step);
            }
            ++step;
            perSlot = step * fillerCount / slotCount;
        }
        return counts;
    }
    private void ShiftItemPositions(int itemIndex, int oldLength, int newLength)
    {
        // Later items are moved by the change in length; each one is read, changed and stored back
        // into the list.
        int delta = newLength - oldLength;
        if (delta == 0)
            return;
        for (int index = itemIndex + 1; index < items.Count; ++index)
        {
            ScriptNative.ScriptItem item = items[index];
            item.CharPosition += (delta);
            items[index] = item;
        }
    }
    private string Repeat(char value, int count)
    {
        StringBuilder builder = new StringBuilder(count);
        for (int index = 0; index < count; index++)
        {
            builder.Append(value);
        }
        return builder.ToString();
    }
    /// <summary>
    /// Copies the line's items plus the end marker and rebases their positions to the start of the
    /// line text; item 0 is rebased last because the others subtract its original position.
    /// </summary>
    private bool PrepareLineItems(int itemCount, int lineIndex, string lineText, out ScriptNative.ScriptItem[] lineItems, out int[] visualOrder)
    {
        ScriptNative.ScriptItem[] copied = new ScriptNative.ScriptItem[itemCount];
        lineItems = copied;
        items.CopyTo(lineStarts[lineIndex], copied, 0, itemCount);
        for (int index = 1; index < itemCount; ++index)
        {
            copied[index].CharPosition -= (copied[0].CharPosition);
        }
        if (itemCount > 0)
            copied[0].CharPosition -= copied[0].CharPosition;
        int[] logicalOrder;
        // BuildCharacterMap supplies the visual order of the runs; a false result makes the caller
        // keep logical order.
        if (!FontShapingChecks.BuildCharacterMap(lineText, copied, out logicalOrder, out visualOrder))
            return false;
        return true;
    }
    /// <summary>
    /// Appends the runs in visual order; right-to-left runs have their characters reversed and,
    /// unless the result is left-to-right text, are passed through TextUtil.MirrorText.
    /// </summary>
    private string ReorderLine(int itemCount, string lineText, ScriptNative.ScriptItem[] lineItems, int[] visualOrder)
    {
        StringBuilder result = new StringBuilder();
        for (int index = 0; index < itemCount - 1; ++index)
        {
            int itemIndex = visualOrder[index];
            ScriptNative.ScriptItem item = lineItems[itemIndex];
            string itemText = lineText.Substring(item.CharPosition - lineItems[0].CharPosition, lineItems[itemIndex + 1].CharPosition - item.CharPosition);
            if (item.Analysis.IsRightToLeft)
            {
                itemText = TextUtil.ReverseText(itemText);
                if (TextUtil.GetTextKind(itemText) != TextUtil.CharKind.LeftToRight)
                {
                    itemText = TextUtil.MirrorText(itemText);
                }
            }
            result.Append(itemText);
        }
        return result.ToString();
    }
    /// <summary>
    /// Returns false to send the text to plain breaking when it cannot be itemized, has no
    /// right-to-left run or has no glyph-cluster script.
    /// </summary>
    private bool ShapeText()
    {
        shapedText = sourceText;
        if (!ItemizeText() || !HasRightToLeftItems() || !CheckShapingAvailable() || !HasGlyphClusters())
        {
            return false;
        }
        // The order matters: ligatures and whitespace changes alter lengths and item positions,
        // line breaking measures the final text, and word spacing needs the built lines.
        ApplyAllLigatures();
        NormalizeWhitespace();
        BreakItemsIntoLines();
        BuildShapedLines();
        ComputeWordSpacing();
        return true;
    }
    private bool ItemizeText()
    {
        ScriptNative.ScriptItem[] runs;
        // The paragraph direction from the format is passed to the run analysis.
        if (!FontShapingChecks.ReadTextRuns(shapedText, out runs, format.DirectionRightToLeft))
        {
            return false;
        }
        if (items != null)
        {
            items.Clear();
        }
        else
        {
            items = new List<ScriptNative.ScriptItem>(runs.Length);
        }
        items.AddRange(runs);
        return true;
    }
    private bool HasRightToLeftItems()
    {
        bool found = false;
        // The end marker item is excluded from the search.
        for (int index = 0; index < items.Count - 1; ++index)
        {
            ScriptNative.ScriptItem item = items[index];
            ScriptNative.ScriptAnalysis analysis = item.Analysis;
            if (analysis.IsRightToLeft || item.Analysis.IsLayoutRightToLeft)
            {
                found = true;
                break;
            }
        }
        if (!found)
            return false;
        return true;
    }
    private bool CheckShapingAvailable()
    {
        // Always returns true, so it never stops shaping.
        return true;
    }
    private bool HasGlyphClusters()
    {
        ScriptNative.ScriptCharProperties[] properties;
        // The script properties table is indexed by each item's ScriptIndex; shaping goes on only
        // if some item uses a glyph-cluster script.
        if (!FontShapingChecks.ReadNativeEntries(out properties))
            return false;
        bool found = false;
        for (int index = 0; index < items.Count; ++index)
        {
            if (properties[items[index].Analysis.ScriptIndex].IsGlyphCluster)
            {
                found = true;
                break;
            }
        }
        if (!found)
            return false;
        return true;
    }
    private void ApplyAllLigatures()
    {
        // Ligatures are applied only to right-to-left runs and only when the format allows them.
        for (int index = 0; index < items.Count - 1; ++index)
        {
            ScriptNative.ScriptItem item = items[index];
            ScriptNative.ScriptAnalysis analysis = item.Analysis;
            if (analysis.IsRightToLeft || item.Analysis.IsLayoutRightToLeft)
            {
                if (!format.DisableLigatures)
                    ApplyItemLigatures(index);
            }
        }
    }
    private void BreakItemsIntoLines()
    {
        AssignLineStarts(MeasureItems());
    }
    private void BuildShapedLines()
    {
        lines.Clear();
        for (int lineIndex = 0; lineIndex < lineStarts.Count - 1; ++lineIndex)
        {
            string line = BuildShapedLine(lineIndex);
            // Newlines kept at the start of runs split at line breaks are removed from the built
            // line text.
            string cleaned = line.Replace("\n", "");
            lines.Add(cleaned);
        }
    }
    /// <summary>
    /// Removes CR and replaces each tab with three spaces per run, then shifts later items by the
    /// change in length.
    /// </summary>
    private void NormalizeWhitespace()
    {
        for (int index = 0; index < items.Count - 1; ++index)
        {
            int charCount;
            string itemText = GetItemText(index, out charCount);
            itemText = itemText.Replace("\r", "");
            itemText = itemText.Replace("\t", "   ");
            shapedText = shapedText.Substring(0, items[index].CharPosition) + itemText + shapedText.Substring(items[index + 1].CharPosition);
            ShiftItemPositions(index, charCount, itemText.Length);
        }
    }
    private void ComputeWordSpacing()
    {
        for (int lineIndex = 0; lineIndex < lines.Count; ++lineIndex)
        {
            string trimmed = lines[lineIndex].Trim();
            if (!trimmed.Equals(lines[lineIndex]))
            {
                // Width trimmed from the line ends is added back to the line's extra space so it
                // can be spread over the inner gaps.
                lineExtraSpacing[lineIndex] += MeasureText(lines[lineIndex]) - MeasureText(trimmed);
            }
            int wordCount = CountWords(trimmed);
            // The total is divided by the number of spaces to get the amount per gap; e.g. 30 over
            // 3 spaces gives 10.
            if (wordCount != 0)
                lineExtraSpacing[lineIndex] /= wordCount;
        }
    }
    private void ApplyItemLigatures(int itemIndex)
    {
        int charCount;
        string itemText = GetItemText(itemIndex, out charCount);
        // The ligature text is registered with the font backend before being spliced into
        // shapedText in place of the run.
        string shaped = TextUtil.ApplyLigatures(itemText, true);
        font.Backend.RegisterText(shaped);
        shapedText = shapedText.Substring(0, items[itemIndex].CharPosition) + shaped + shapedText.Substring(items[itemIndex + 1].CharPosition);
        ShiftItemPositions(itemIndex, charCount, shaped.Length);
    }
    private void AssignLineStarts(List<float> widths)
    {
        if (lineStarts != null)
        {
            lineStarts.Clear();
        }
        else
        {
            lineStarts = new List<int>();
        }
        // Greedy line filling cannot progress when the box is narrower than a space, so that case
        // throws.
        if (boxSize.Width < MeasureText(" "))
            throw new Exception("SizeF of control is not enough for adding only one symbole");
        float lineWidth = 0;
        // items.Count is read on each pass because splits insert items, and the overflow handler
        // can step itemIndex back so an item is retried at the start of a new line.
        for (int itemIndex = 0; itemIndex < items.Count - 1; ++itemIndex)
        {
            // A zero running width means the current item starts a new line.
            if (0 == lineWidth) lineStarts.Add(itemIndex);
            if (lineWidth + widths[itemIndex] < boxSize.Width)
            {
                AddItemWidth(widths, ref lineWidth, itemIndex);
            }
            else
            {
                BreakOverflowItem(widths, ref lineWidth, ref itemIndex);
            }
        }
        // The end marker index closes the last line.
        lineStarts.Add(items.Count - 1);
    }
    /// <summary>
    /// An item with a space is split at the last fitting space; a spaceless item is cut by
    /// characters if it starts the line, otherwise it is retried at the start of the next line.
    /// </summary>
    private void BreakOverflowItem(List<float> widths, ref float lineWidth, ref int itemIndex)
    {
        int charCount;
        string itemText = GetItemText(itemIndex, out charCount);
        int spaceIndex = itemText.IndexOfAny(new char[] { ' ' });
        if (-1 != spaceIndex)
        {
            BreakItemAtSpaces(widths, ref lineWidth, ref itemIndex, itemText, spaceIndex);
        }
        else
        {
            if (0 == lineWidth) BreakItemByChars(widths, ref lineWidth, ref itemIndex, itemText); else itemIndex = itemIndex - 1;
        }
        // A nonzero running width is reset so the next item starts a new line.
        if (0 == lineWidth)
            return;
        lineWidth = 0;
    }
    /// <summary>
    /// Adds characters while they fit; the item is split at the first newline if one comes before
    /// the fit point, otherwise at the fit point.
    /// </summary>
    private void BreakItemByChars(List<float> widths, ref float lineWidth, ref int itemIndex, string itemText)
    {
        int pos = 0;
        for (; pos < itemText.Length; ++pos)
        {
            string glyph = new string(new char[] { itemText[pos] });
            if (lineWidth + MeasureText(glyph) < boxSize.Width)
            {
                float newWidth = lineWidth + MeasureText((glyph));
                lineWidth = newWidth;
            }
            else
            {
                break;
            }
        }
        int newLineIndex = itemText.IndexOf('\n');
        if (pos > 0)
        {
            if (newLineIndex > 0 && newLineIndex < pos)
                SplitItem(itemIndex, newLineIndex, widths);
            else
                SplitItem(itemIndex, pos, widths);
            return;
        }
        if (0 < newLineIndex)
        {
            SplitItem(itemIndex, newLineIndex, widths);
        }
        else
        {
            // When no character fits and there is no newline, the index steps back so the loop
            // revisits the item.
            itemIndex = itemIndex - 1;
        }
    }
    /// <summary>
    /// Walks the spaces while the text up to each still fits and keeps the last one; a space at
    /// index 0 does not count as a break.
    /// </summary>
    private void BreakItemAtSpaces(List<float> widths, ref float lineWidth, ref int itemIndex, string itemText, int firstSpace)
    {
        int spaceIndex = firstSpace;
        int breakIndex = -1;
        while (spaceIndex != -1 && lineWidth + MeasureText(itemText.Substring(0, spaceIndex)) < boxSize.Width)
        {
            breakIndex = spaceIndex;
            spaceIndex = itemText.IndexOf(' ', spaceIndex + 1);
        }
        int newLineIndex = itemText.IndexOf('\n');
        if (0 < breakIndex)
        {
            if (0 < newLineIndex && newLineIndex < breakIndex)
                SplitItem(itemIndex, newLineIndex, widths);
            else
            {
                // The break moves to the last space of a run of spaces, so the first part keeps
                // the earlier spaces; e.g. "ab  cd" splits into "ab " and " cd".
                while (breakIndex + 1 < itemText.Length && itemText[breakIndex + 1] == ' ')
                    breakIndex++;
                SplitItem(itemIndex, breakIndex, widths);
            }
            return;
        }
        if (0 < newLineIndex)
            SplitItem(itemIndex, newLineIndex, widths);
    }
    /// <summary>
    /// An item containing a newline is split at it and the line ends there, so its remainder starts
    /// the next line.
    /// </summary>
    private void AddItemWidth(List<float> widths, ref float lineWidth, int itemIndex)
    {
        float newWidth = lineWidth + widths[itemIndex];
        lineWidth = newWidth;
        if (!SplitAtNewLine(widths, itemIndex)) return;
        lineWidth = 0;
    }
    /// <summary>
    /// The split offset is the newline's index, so the newline opens the second part; the result is
    /// true whenever a newline is found, even if SplitItem does nothing.
    /// </summary>
    private bool SplitAtNewLine(List<float> widths, int itemIndex)
    {
        int charCount;
        string itemText = GetItemText(itemIndex, out charCount);
        int newLineIndex = itemText.IndexOf('\n');
        if (-1 != newLineIndex)
        {
            SplitItem(itemIndex, newLineIndex, widths);
            return true;
        }
        return false;
    }
    private List<float> MeasureItems()
    {
        // One width per item except the end marker; SplitItem keeps this list aligned with items.
        List<float> widths = new List<float>(items.Count - 1);
        for (int index = 0; index < items.Count - 1; ++index)
        {
            widths.Add(MeasureItem(index));
        }
        return widths;
    }
    /// <summary>
    /// Returns the text of the item with the given index and its character count
    /// </summary>
    /// <param name="itemIndex">Item index</param>
    /// <param name="charCount">Number of characters</param>
    /// <returns>Item text</returns>
    private string GetItemText(int itemIndex, out int charCount)
    {
        // The item's text runs from its position up to, but not including, the next item's
        // position.
        int length = items[itemIndex + 1].CharPosition - items[itemIndex].CharPosition;
        charCount = length;
        string text = shapedText.Substring(items[itemIndex].CharPosition, charCount);
        return text;
    }
    private float MeasureItem(int itemIndex)
    {
        int charCount;
        string itemText = GetItemText(itemIndex, out charCount);
        return MeasureText(itemText);
    }
    private void SplitItem(int itemIndex, int splitOffset, List<float> widths)
    {
        // Single-character items are left whole.
        bool singleChar = items[itemIndex + 1].CharPosition - items[itemIndex].CharPosition == 1;
        if (singleChar)
            return;
        // The new item copies the original's analysis and starts splitOffset characters further
        // on; both halves are measured again so widths stays index-aligned with items.
        ScriptNative.ScriptItem newItem = items[itemIndex];
        int position = newItem.CharPosition + splitOffset;
        newItem.CharPosition = position;
        items.Insert(itemIndex + 1, newItem);
        widths[itemIndex] = MeasureItem(itemIndex);
        float newWidth = MeasureItem(itemIndex + 1);
        widths.Insert(itemIndex + 1, (newWidth));
    }
    public static System.Drawing.Font ToDrawingFont(Bytescout.PDF.Font source)
    {
        FontStyle style = FontStyle.Regular;
        if (source.Bold)
        {
            style |= FontStyle.Bold;
        }
        if (source.Italic)
        {
            style |= FontStyle.Italic;
        }
        if (source.Strikeout)
        {
            style |= FontStyle.Strikeout;
        }
        if (source.Underline)
        {
            style |= FontStyle.Underline;
        }
        // Maps the bold, italic, strikeout and underline flags to FontStyle and keeps the name and
        // size; this constructor measures the size in points.
        return new System.Drawing.Font(source.Name, source.Size, style);
    }
}
