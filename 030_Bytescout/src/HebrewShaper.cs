/*
 * Shapes Hebrew text for display by merging each base letter with the points after it (dagesh,
 * shin and sin dots, some vowels, rafe) and an alef-lamed pair into single Unicode presentation
 * forms, and by giving the last letter its final form. ShapeAndReverse copies the requested slice
 * into its own buffer and hands it to ShapeText. ShapeText walks the buffer with two ShapeCell
 * slots; ComposeWithPrevious rewrites the open slot in place, and AppendCell writes finished slots
 * to a StringBuilder that is copied into the destination. BidiHelper uses the range predicates to
 * pick and count Hebrew characters and reaches ShapeAndReverse through ShapeByKind.
 */
using System;
using System.Text;
using System.Collections.Generic;

/*
 * Hebrew support: composes letters and points into presentation
 * glyphs and applies final letter forms.
 */
internal class HebrewShaper
{
  private const char YodWithHiriq = '\uFB1D';
  private const char ShinWithShinDot = '\uFB2A';
  private const char ShinWithSinDot = '\uFB2B';
  private const char ShinWithDageshAndShinDot = '\uFB2C';
  private const char ShinWithDageshAndSinDot = '\uFB2D';
  private const char AlefWithPatah = '\uFB2E';
  private const char AlefWithQamats = '\uFB2F';
  private const char AlefWithMapiq = '\uFB30';
  private const char BetWithDagesh = '\uFB31';
  private const char GimelWithDagesh = '\uFB32';
  private const char DaletWithDagesh = '\uFB33';
  private const char HeWithMapiq = '\uFB34';
  private const char VavWithDagesh = '\uFB35';
  private const char ZayinWithDagesh = '\uFB36';
  private const char TetWithDagesh = '\uFB38';
  private const char YodWithDagesh = '\uFB39';
  private const char FinalKafWithDagesh = '\uFB3A';
  private const char KafWithDagesh = '\uFB3B';
  private const char LamedWithDagesh = '\uFB3C';
  private const char MemWithDagesh = '\uFB3E';
  private const char NunWithDagesh = '\uFB40';
  private const char SamekhWithDagesh = '\uFB41';
  private const char FinalPeWithDagesh = '\uFB43';
  private const char PeWithDagesh = '\uFB44';
  private const char TsadiWithDagesh = '\uFB46';
  private const char QofWithDagesh = '\uFB47';
  private const char ReshWithDagesh = '\uFB48';
  private const char ShinWithDagesh = '\uFB49';
  private const char TavWithDagesh = '\uFB4A';
  private const char VavWithHolam = '\uFB4B';
  private const char BetWithRafe = '\uFB4C';
  private const char KafWithRafe = '\uFB4D';
  private const char PeWithRafe = '\uFB4E';
  private const char AlefLamed = '\uFB4F';
  private const char Hiriq = '\u05B4';
  private const char Patah = '\u05B7';
  private const char Qamats = '\u05B8';
  private const char Holam = '\u05B9';
  /// <summary>
  /// Dagesh and Mapiq share the code point U+05BC, which is why ComposeWithPrevious handles both
  /// under one case.
  /// </summary>
  private const char Dagesh = '\u05BC';
  private const char Mapiq = '\u05BC';
  private const char Rafe = '\u05BF';
  private const char ShinDot = '\u05C1';
  private const char SinDot = '\u05C2';
  private const char Alef = '\u05D0';
  private const char Bet = '\u05D1';
  private const char Gimel = '\u05D2';
  private const char Dalet = '\u05D3';
  private const char He = '\u05D4';
  private const char Vav = '\u05D5';
  private const char Zayin = '\u05D6';
  private const char Het = '\u05D7';
  private const char Tet = '\u05D8';
  private const char Yod = '\u05D9';
  private const char FinalKaf = '\u05DA';
  private const char Kaf = '\u05DB';
  private const char Lamed = '\u05DC';
  private const char FinalMem = '\u05DD';
  private const char Mem = '\u05DE';
  private const char FinalNun = '\u05DF';
  private const char Nun = '\u05E0';
  private const char Samekh = '\u05E1';
  private const char Ayin = '\u05E2';
  private const char FinalPe = '\u05E3';
  private const char Pe = '\u05E4';
  private const char FinalTsadi = '\u05E5';
  private const char Tsadi = '\u05E6';
  private const char Qof = '\u05E7';
  private const char Resh = '\u05E8';
  private const char Shin = '\u05E9';
  private const char Tav = '\u05EA';

  /// <summary>
  /// One output slot: Glyph is the character to emit, with '\0' meaning empty so AppendCell skips
  /// it, and Width is 2 when the letter that opened the slot has a final form; fresh slots keep
  /// Width 1 so the end-of-input check in ShapeText leaves them alone.
  /// </summary>
  class ShapeCell
  {
    internal char Glyph;
    internal int Width = 1; // init is important
  }

  /*
   * Check for characters in the 0x0591 - 0x05AF range
   */
  public static bool IsHebrewPoint(char ch)
  {
    // In the Unicode Hebrew block this range holds the cantillation accents, which BidiHelper
    // treats as word characters alongside the marks below.
    return (((int)'\u0591') <= (int)ch) && ((int)ch <= ((int) '\u05AF'));
  }

  /*
   * Check for characters in the 0x05B0 - 0x05C7 range, except
   * 05BE, 05C0, 05C3 and 05C6, and for 0xFB1E.
   */
  public static bool IsHebrewMark(char ch)
  {
    // The four excluded code points in this range are Hebrew punctuation, not points, so they fall
    // through to the checks below and end up returning false.
    if ((((int)'\u05B0') <= (int)ch) && ((int)ch <= ((int) '\u05C7')))
    {
      switch (ch)
      {
        case '\u05BE':
        case '\u05C0':
        case '\u05C3':
        case '\u05C6':
          break;
        default:
          return true;
      }
    }
    // U+FB1E sits in the presentation-forms block but is a combining point, so it counts as a mark
    // too.
    if ((int)ch == '\uFB1E') return true;
    return false;
  }

  /*
   * Check for characters in the 0x05D0 - 0x05EA range
   */
  public static bool IsHebrewLetter(char ch)
  {
    return ((int)'\u05D0' <= (int)ch) && ((int)ch <= ((int)'\u05EA'));
  }

  /*
   * Check for characters in the 0xFB21 - 0xFB28 range
   */
  public static bool IsHebrewPresentationLetter(char ch)
  {
    return ((int)'\uFB21' <= (int)ch) && ((int)ch <= ((int)'\uFB28'));
  }

  /*
   * Check for characters in the Hebrew ranges, 0590-05FF and FB1D-FB4F
   */
  public static bool IsHebrewRelated(char ch)
  {
    // Covers the whole Hebrew block plus the presentation forms U+FB1D to U+FB4F, so an already
    // composed word such as one starting with U+FB2A still counts as Hebrew.
    if ((((int)'\u0590')) <= ((int)ch) && ((int)ch <= ((int)'\u05FF'))) return true;
    if ((((int)'\uFB1D')) <= ((int)ch) && ((int)ch <= ((int)'\uFB4F'))) return true;
    return false;
  }

  /*
   * Shifts a letter that has a final form by the given offset.
   */
  private static char ToFinalForm(char letter, int offset)
  {
    // Unicode places each final form directly before its regular letter, so offset 1 maps U+05DE
    // (mem) to U+05DD (final mem), and offset 0 returns the letter unchanged.
    if (HebrewShaper.IsHebrewLetter(letter))
    switch (letter)
    {
      case '\u05DB':
      case '\u05DE':
      case '\u05E0':
      case '\u05E4':
      case '\u05E6':
          return (char)(letter - offset);
    }

    return letter;
  }

  /*
   * Return 2 for letters that have a final form, otherwise 1.
   */
  private static int GetLetterWidth(char letter)
  {
    // Must list the same five letters as ToFinalForm, because ShapeText only calls ToFinalForm
    // with offset 1 on cells whose Width is 2.
    if (HebrewShaper.IsHebrewLetter(letter))
      switch (letter)
      {
        case '\u05DB':
        case '\u05DE':
        case '\u05E0':
        case '\u05E4':
        case '\u05E6':
          return 2;
      }

    return 1;
  }

  /*
   * Combines a sign with the preceding glyph into a presentation form.
   * Returns 0 when nothing was combined.
   */
  private static int ComposeWithPrevious(char sign, ShapeCell previous)
  {
    int composed = 0;
    // An empty slot cannot absorb a sign, so the first input character always opens a new cell
    // even when it is a point.
    if (previous.Glyph == '\0') return 0;
    // A nonzero result means the sign was absorbed into previous.Glyph and emits nothing;
    // ShapeText only tests the result against zero, and 3 marks a second composition onto an
    // already composed glyph.
    switch (sign)
    {
      // shin dot
      case '\u05C1':
        // Order matters: shin, dagesh, shin dot gives U+FB49 and then U+FB2C, but shin, shin dot,
        // dagesh gives U+FB2A, and the dagesh then finds no case and becomes its own cell.
        switch (previous.Glyph)
        {
          case '\u05E9':
            previous.Glyph = '\uFB2A';
            composed = 2;
            break;
          case '\uFB49':
            previous.Glyph = '\uFB2C';
            composed = 3;
            break;
        }
        break;

      // sin dot
      case '\u05C2':
        switch (previous.Glyph)
        {
          case '\u05E9':
            previous.Glyph = '\uFB2B';
            composed = 2;
            break;
          case '\uFB49':
            previous.Glyph = '\uFB2D';
            composed = 3;
            break;
        }
        break;

      // dagesh or mapiq
      case '\u05bc':
        switch (previous.Glyph)
        {
          case '\u05d0':
            previous.Glyph = '\uFB30';
            composed = 2;
            break;
          case '\u05d4':
            previous.Glyph = '\uFB34';
            composed = 2;
            break;
          case '\u05d8':
            previous.Glyph = '\uFB38';
            composed = 2;
            break;
          case '\u05d1':
            previous.Glyph = '\uFB31';
            composed = 2;
            break;
          case '\u05d2':
            previous.Glyph = '\uFB32';
            composed = 2;
            break;
          case '\u05d3':
            previous.Glyph = '\uFB33';
            composed = 2;
            break;
          case '\u05d5':
            previous.Glyph = '\uFB35';
            composed = 2;
            break;
          case '\u05d6':
            previous.Glyph = '\uFB36';
            composed = 2;
            break;
          // Het, final mem, final nun, ayin and final tsadi break without composing, so a dagesh
          // after them returns 0 and stays a separate character.
          case '\u05d7':
            break;
          case '\u05d9':
            previous.Glyph = '\uFB39';
            composed = 2;
            break;
          case '\u05da':
            previous.Glyph = '\uFB3A';
            composed = 2;
            break;
          case '\u05db':
            previous.Glyph = '\uFB3B';
            composed = 2;
            break;
          case '\u05dc':
            previous.Glyph = '\uFB3C';
            composed = 2;
            break;
          case '\u05dd':
            break;
          case '\u05de':
            previous.Glyph = '\uFB3E';
            composed = 2;
            break;
          case '\u05df':
            break;
          case '\u05e0':
            previous.Glyph = '\uFB40';
            composed = 2;
            break;
          case '\u05e1':
            previous.Glyph = '\uFB41';
            composed = 2;
            break;
          case '\u05e2':
            break;
          case '\u05e3':
            previous.Glyph = '\uFB43';
            composed = 2;
            break;
          case '\u05e4':
            previous.Glyph = '\uFB44';
            composed = 2;
            break;
          case '\u05e5':
            break;
          case '\u05e6':
            previous.Glyph = '\uFB46';
            composed = 2;
            break;
          case '\u05e7':
            previous.Glyph = '\uFB47';
            composed = 2;
            break;
          case '\u05e8':
            previous.Glyph = '\uFB48';
            composed = 2;
            break;
          case '\u05e9':
            previous.Glyph = '\uFB49';
            composed = 2;
            break;
          case '\u05ea':
            previous.Glyph = '\uFB4A';
            composed = 2;
            break;
        }
        break;

      // hiriq
      case '\u05B4':
        if (previous.Glyph == '\u05D9') {
          previous.Glyph = '\uFB1D';
          composed = 2;
        }
        break;

      // patach
      case '\u05B7':
        if (previous.Glyph == '\u05D0') {
          previous.Glyph = '\uFB2E';
          composed = 2;
        }
        break;

      // kamats
      case '\u05B8':
        if (previous.Glyph == '\u05D0') {
          previous.Glyph = '\uFB2F';
          composed = 2;
        }
        break;

      // holam
      case '\u05B9':
        if (previous.Glyph == '\u05D5') {
          previous.Glyph = '\uFB4B';
          composed = 2;
        }
        break;

      // rafe
      case '\u05BF':
        switch (previous.Glyph)
        {
          case '\u05D1':
            previous.Glyph = '\uFB4C';
            composed = 2;
            break;
          case '\u05DB':
            previous.Glyph = '\uFB4D';
            composed = 2;
            break;
          case '\u05E4':
            previous.Glyph = '\uFB4E';
            composed = 2;
            break;
        }
        break;

      // lamed
      case '\u05DC':
        // Lamed is a letter, not a point; when it follows alef it is absorbed into U+FB4F, and the
        // cell keeps the alef's Width of 1, so no final-form step applies to it.
        char before = previous.Glyph;
        if (before == '\u05D0') {
          previous.Glyph = '\uFB4F';
          composed = 2;
        }
        break;
    }

    return composed;
  }

  /*
   * Append the glyph of a cell, if it holds one
   */
  private static void AppendCell(StringBuilder output, ShapeCell cell, int flags)
  {
    // The two cells ShapeText starts with hold '\0', so this check keeps them out of the output
    // when the input is short or empty.
    if (cell.Glyph == (char)0) return;
    output.Append(cell.Glyph);
  }

  /*
   * Perform the lookup, per character in the source, on how to
   * process the text.
   */
  private static void ShapeText(char[] input, StringBuilder output, int flags)
  {
    int index = 0;
    // previous is the finished cell waiting to be written; current is the open cell that later
    // points may still merge into.
    ShapeCell previous = new ShapeCell();
    ShapeCell current = new ShapeCell();
    while (index < input.Length) {
      char ch = input[index++];

      // Signs merge into current, the most recent letter, so a point changes the glyph written for
      // that letter rather than adding a character.
      int composed = HebrewShaper.ComposeWithPrevious(ch, current);
      if (composed == 0) {
        int width = HebrewShaper.GetLetterWidth(ch);
        // With offset 0 this returns the glyph unchanged, so a letter that is followed by anything
        // else in the input keeps its regular form.
        current.Glyph = HebrewShaper.ToFinalForm(current.Glyph, 0);
        // Writing previous before shifting keeps the output at most one letter behind the input,
        // in input order.
        HebrewShaper.AppendCell(output, previous, flags);
        previous = current;
        current = new ShapeCell();

        current.Glyph = ch;
        current.Width = width;
      }
    }

    // Only the last cell of the whole input gets a final form: for kaf, mem, nun, pe, tsadi,
    // 0x05DB becomes 0x05DA. A cell that was composed, such as mem with dagesh U+FB3E, is not a
    // plain letter, so ToFinalForm leaves it as it is.
    if (current.Width == 2) {
      current.Glyph = HebrewShaper.ToFinalForm(current.Glyph, 1);
    }

    // Both pending cells are flushed here; previous goes first to keep input order, and empty
    // cells are skipped by AppendCell.
    HebrewShaper.AppendCell(output, previous, flags);
    HebrewShaper.AppendCell(output, current, flags);
  }

  /**
   * Shape the Hebrew text in the source buffer into the destination buffer
   *
   * @param source The source buffer
   * @param sourceOffset The starting offset in the source buffer
   * @param sourceLength The length of text in the source buffer
   * @param destination The destination buffer.
   * @param destinationOffset The starting offset in the destination buffer
   * @param destinationLength The length of text in the destination buffer
   * @param flags passed on to the shaping
   * @return the length of text in the destination buffer
   */
  public static int ShapeAndReverse(char[] source, int sourceOffset, int sourceLength, char[] destination, int destinationOffset,
             int destinationLength, int flags)
  {
    char[] buffer = new char[sourceLength];

    // Walks the slice from its last index down, but each character keeps its position, so the
    // buffer holds the slice in its original order starting at index 0.
    int run = sourceOffset + sourceLength - 1;

    while (run >= sourceOffset) {
      buffer[run - sourceOffset] = source[run];
      run--;
    }

    StringBuilder result = new StringBuilder(sourceLength);
    HebrewShaper.ShapeText(buffer, result, flags);

    // Each input character either opens one cell or is absorbed, so the result is never longer
    // than sourceLength; the destination still needs that many free slots after destinationOffset,
    // or StringBuilder.CopyTo throws.
    result.CopyTo(0, destination, destinationOffset, result.Length);

    // Callers use this count to know how much of the destination holds shaped text; ShapeByKind
    // builds its string from exactly this many characters.
    return result.Length;
  }
}
