/*
 * Declares Uniscribe entry points from usp10.dll for itemizing, laying out, shaping, placing,
 * justifying, breaking and drawing complex-script text, along with the structs they exchange.
 * Several structs keep the native packed bitfields in a single integer field and expose each flag
 * through a mask, so their size and layout match the native types. The cache argument is passed by
 * ref so that a handle filled in by one call can be handed to the next. Results come back as uint
 * HRESULTs, comparable with the codes in NativeDrawing.
 */
using System;
using System.Runtime.InteropServices;

internal class ScriptNative
{
   /// <summary>
   /// The items array must have room for maxItems entries, and itemCount receives the number of
   /// runs found.
   /// </summary>
   [DllImport("usp10.dll", CharSet = CharSet.Unicode)]
   public static extern uint ScriptItemize([MarshalAs(UnmanagedType.LPWStr)] string text, int length, int maxItems, ref ScriptControl control, ref ScriptState state, [In, Out] ScriptItem[] items, ref int itemCount);

   /// <summary>
   /// The levels array holds one embedding level per run, and both maps receive runCount entries
   /// converting between visual and logical order.
   /// </summary>
   [DllImport("usp10.dll", CharSet = CharSet.Unicode)]
   public static extern uint ScriptLayout(int runCount, byte[] levels, [In, Out] int[] visualToLogical, [In, Out] int[] logicalToVisual);

   [DllImport("usp10.dll", CharSet = CharSet.Unicode)]
   public static extern uint ScriptGetFontProperties(IntPtr deviceContext, ref IntPtr cache, [In, Out, MarshalAs(UnmanagedType.Struct)] ref ScriptFontProperties properties);

   [DllImport("usp10.dll", CharSet = CharSet.Unicode)]
   public static extern uint ScriptGetCMap(IntPtr deviceContext, ref IntPtr cache, [MarshalAs(UnmanagedType.LPWStr)] string text, int length, uint flags, [In, Out, MarshalAs(UnmanagedType.LPArray)] ushort[] glyphs);

   /// <summary>
   /// The glyphs and visualAttributes arrays need maxGlyphs slots and clusters needs one slot per
   /// character; glyphCount returns how many glyphs were produced.
   /// </summary>
   [DllImport("usp10.dll", CharSet = CharSet.Unicode)]
   public static extern uint ScriptShape(IntPtr deviceContext, ref IntPtr cache, [MarshalAs(UnmanagedType.LPWStr)] string text, int length, int maxGlyphs, ref ScriptAnalysis analysis, [In, Out, MarshalAs(UnmanagedType.LPArray)] ushort[] glyphs, [In, Out, MarshalAs(UnmanagedType.LPArray)] ushort[] clusters, [In, Out, MarshalAs(UnmanagedType.LPArray)] ScriptVisualAttribute[] visualAttributes, ref int glyphCount);

   [DllImport("usp10.dll", CharSet = CharSet.Unicode)]
   public static extern uint ScriptIsComplex([MarshalAs(UnmanagedType.LPWStr)] string text, int length, [MarshalAs(UnmanagedType.U4)] uint flags);

   [DllImport("usp10.dll", CharSet = CharSet.Unicode)]
   public static extern uint ScriptGetProperties(ref IntPtr properties, ref int count);

   /// <summary>
   /// Takes the glyphs from ScriptShape, fills one advance and one offset per glyph, and returns
   /// the ABC widths for the whole run.
   /// </summary>
   [DllImport("usp10.dll", CharSet = CharSet.Unicode)]
   public static extern uint ScriptPlace(IntPtr deviceContext, ref IntPtr cache, [MarshalAs(UnmanagedType.LPArray)] ushort[] glyphs, int glyphCount, [MarshalAs(UnmanagedType.LPArray)] ScriptVisualAttribute[] visualAttributes, ref ScriptAnalysis analysis, [In, Out, MarshalAs(UnmanagedType.LPArray)] int[] advances, [In, Out, MarshalAs(UnmanagedType.LPArray)] ScriptGoffset[] offsets, ref ScriptAbc abc);

   [DllImport("usp10.dll", CharSet = CharSet.Unicode)]
   public static extern uint ScriptJustify([MarshalAs(UnmanagedType.LPArray)] ScriptVisualAttribute[] visualAttributes, [MarshalAs(UnmanagedType.LPArray)] int[] advances, int glyphCount, int delta, int minKashida, [In, Out, MarshalAs(UnmanagedType.LPArray)] int[] justifiedAdvances);

   [DllImport("usp10.dll", CharSet = CharSet.Unicode)]
   public static extern uint ScriptBreak([MarshalAs(UnmanagedType.LPWStr)] string text, int length, ScriptAnalysis analysis, [In, Out, MarshalAs(UnmanagedType.LPArray)] ScriptBreaks[] breaks);

   [DllImport("usp10.dll", CharSet = CharSet.Unicode)]
   public static extern uint ScriptTextOut(IntPtr deviceContext, ref IntPtr cache, int x, int y, uint options, NativeRectPointer clipRect, ScriptAnalysis analysis, IntPtr reserved, int reservedValue, [MarshalAs(UnmanagedType.LPArray)] ushort[] glyphs, int glyphCount, [MarshalAs(UnmanagedType.LPArray)] int[] advances, [MarshalAs(UnmanagedType.LPArray)] int[] justifiedAdvances, [MarshalAs(UnmanagedType.LPArray)] ScriptGoffset[] offsets);

   /// <summary>
   /// Packs a 5-bit embedding level into bits 0–4 of one ushort and the flags into bits 5–12.
   /// </summary>
   public struct ScriptState
   {
      public ushort bits;

      public byte BidiLevel
      {
         get => (byte)(bits & 0x1f);

         // Only the level bits change, by subtracting the old level and adding the new one, so
         // value must stay within 0–31 or it carries into the flag bits; for example, bits 0x23
         // (override set, level 3) set to level 1 gives 0x21.
         set { bits = (ushort)((bits - BidiLevel) + value); }
      }

      public bool OverrideDirection => (bits & 0x20) != 0;

      public bool InhibitSymSwap => (bits & 0x40) != 0;

      public bool CharShape
      {
         get => (bits & 0x80) != 0;

         set { }
      }

      public bool DigitSubstitute => (bits & 0x100) != 0;

      public bool InhibitLigate => (bits & 0x200) != 0;

      public bool DisplayZwg => (bits & 0x400) != 0;

      public bool ArabicNumContext => (bits & 0x800) != 0;

      public bool GcpClusters => (bits & 0x1000) != 0;
   }

   /// <summary>
   /// The low 16 bits hold a language id and bits 16–24 hold the flags; no member writes bits, so
   /// only native code fills it.
   /// </summary>
   public struct ScriptControl
   {
      private uint bits;

      public int LanguageId => (int)bits & 0x0000ffff;

      public bool ContextDigits => (bits & 0x00010000) != 0;

      public bool InvertPreBoundDirection => (bits & 0x00020000) != 0;

      public bool InvertPostBoundDirection => (bits & 0x00040000) != 0;

      public bool LinkStringBefore => (bits & 0x00080000) != 0;

      public bool LinkStringAfter => (bits & 0x00100000) != 0;

      public bool NeutralOverride => (bits & 0x00200000) != 0;

      public bool NumericOverride => (bits & 0x00400000) != 0;

      public bool LegacyBidiClass => (bits & 0x00800000) != 0;

      public bool MergeNeutralItems => (bits & 0x01000000) != 0;
   }

   /// <summary>
   /// Bits holds a 10-bit script index followed by six flags, and the second ushort carries the
   /// ScriptState, so the struct spans 4 bytes like its native counterpart.
   /// </summary>
   public struct ScriptAnalysis
   {
      public ushort Bits;

      private ushort stateBits;

      public int ScriptIndex
      {
         get => Bits & 0x3ff;

         // Uses the same replace-by-difference as BidiLevel, so value must fit in 10 bits
         // (0–1023); for example, Bits 0x0405 set to 7 gives 0x0407.
         set { Bits = (ushort)((Bits - ScriptIndex) + value); }
      }

      public bool IsRightToLeft => (Bits & 0x400) != 0;

      public bool IsLayoutRightToLeft => (Bits & 0x800) != 0;

      public bool LinkBefore => (Bits & 0x1000) != 0;

      public bool LinkAfter => (Bits & 0x2000) != 0;

      public bool LogicalOrder
      {
         get => (Bits & 0x4000) != 0;

         set
         {
            // Returning early when the flag already matches stops the add from carrying into
            // NoGlyphIndex and stops the subtract from borrowing from the lower bits.
            if (value == LogicalOrder) return;
            Bits = value ? (ushort)(Bits + 0x4000) : (ushort)(Bits - 0x4000);
         }
      }

      public bool NoGlyphIndex => (Bits & 0x8000) != 0;

      /// <summary>
      /// Returns a copy, so changes to the returned ScriptState have no effect until it is assigned
      /// back.
      /// </summary>
      public ScriptState State
      {
         get => new ScriptState { bits = stateBits };

         set { stateBits = value.bits; }
      }
   }

   /// <summary>
   /// ByteCount must hold this struct's marshalled size before ScriptGetFontProperties is called.
   /// </summary>
   public struct ScriptFontProperties
   {
      public int ByteCount;

      public ushort BlankGlyph;

      public ushort DefaultGlyph;

      public ushort InvalidGlyph;

      public ushort KashidaGlyph;

      public int KashidaWidth;
   }

   /// <summary>
   /// Sequential layout of a character start followed by the two ushorts of a ScriptAnalysis,
   /// giving the 8-byte native item.
   /// </summary>
   [StructLayout(LayoutKind.Sequential)]
   public struct ScriptItem
   {
      public int CharPosition;

      private ushort analysisBits;

      private ushort stateBits;

      /// <summary>
      /// The getter builds a fresh ScriptAnalysis from the stored halves, so any edit to it reaches
      /// the item only when it is written back through the setter.
      /// </summary>
      public ScriptAnalysis Analysis
      {
         get
         {
            return new ScriptAnalysis { Bits = analysisBits, State = new ScriptState { bits = stateBits } };
         }

         set
         {
            analysisBits = value.Bits;
            stateBits = value.State.bits;
         }
      }
   }

   public enum ScriptJustification
   {
      Level0 = 0,

      Level1,

      Level2,

      Level3,

      Level4,

      Level5,

      Level6,

      Level7,

      Level8,

      Level9,

      Level10,

      Level11,

      Level12,

      Level13,

      Level14,

      Level15
   }

   /// <summary>
   /// The justification class sits in the low 4 bits, and the enum names every value from 0 to 15,
   /// so the cast always lands on a named member.
   /// </summary>
   public struct ScriptVisualAttribute
   {
      private ushort bits;

      public ScriptJustification Justification => (ScriptJustification)(bits & 0xf);

      public bool IsClusterStart => (bits & 0x10) != 0;

      public bool IsDiacritic => (bits & 0x20) != 0;

      public bool IsZeroWidth => (bits & 0x40) != 0;
   }

   /// <summary>
   /// X and Y are aliases for the two sequential offset fields, and ToString joins them with a
   /// looked-up separator.
   /// </summary>
   [StructLayout(LayoutKind.Sequential)]
   public struct ScriptGoffset
   {
      public int OffsetX;

      public int OffsetY;

      public int X
      {
         get => OffsetX;

         set { OffsetX = value; }
      }

      public int Y
      {
         get => OffsetY;

         set { OffsetY = value; }
      }

      public override string ToString()
      {
         return OffsetX + StringLookup.agku("", 62894) + OffsetY;
      }
   }

   public struct ScriptAbc
   {
      public int LeadingBearing;

      public uint GlyphWidth;

      public int TrailingBearing;

      public override string ToString()
      {
         return LeadingBearing + StringLookup.agku("", 58336) + GlyphWidth + StringLookup.agku("", 58336) + TrailingBearing;
      }
   }

   /// <summary>
   /// Each value is a distinct bit, so options can be combined with a bitwise OR.
   /// </summary>
   public enum TextDrawOptions
   {
      Normal = 0x00_001,

      Opaque = 0x00_002,

      Clipped = 0x00_004
   }

   public struct ScriptBreaks
   {
      private byte bits;

      public bool IsCharStop => (bits & 0x1) != 0;

      public bool IsWordStop => (bits & 0x2) != 0;

      public bool IsInvalid => (bits & 0x4) != 0;

      public bool IsSoftBreak => (bits & 0x8) != 0;

      public bool IsWhitespace => (bits & 0x10) != 0;
   }

   /// <summary>
   /// Spans two uints: the low one holds a 16-bit glyph index plus flags, and the high one holds
   /// further classification flags.
   /// </summary>
   public struct ScriptCharProperties
   {
      private uint lowBits;

      private uint highBits;

      public int GlyphIndex => (int)lowBits & 0x0000ffff;

      public bool HasGlyph => (lowBits & 0x00010000) != 0;

      public bool IsGlyphCluster => (lowBits & 0x00020000) != 0;

      public bool IsNumeric => (lowBits & 0x00040000) != 0;

      public bool IsSpace => (lowBits & 0x00080000) != 0;

      /// <summary>
      /// Masks bits 20–27 without shifting them down, so a stored category of 3 reads as
      /// 0x00300000.
      /// </summary>
      public int Category => (int)lowBits & 0x0ff00000;

      public bool IsControl => (lowBits & 0x10000000) != 0;

      public bool IsCombining => (lowBits & 0x20000000) != 0;

      public bool IsFormat => (lowBits & 0x40000000) != 0;

      public bool IsOverride => (lowBits & 0x80000000) != 0;

      public bool IsSymbol => (highBits & 0x00000001) != 0;

      public bool IsPunctuation => (highBits & 0x00000002) != 0;

      public bool IsLetter => (highBits & 0x00000004) != 0;

      public bool IsDigit => (highBits & 0x00000008) != 0;

      public bool IsMark => (highBits & 0x00000010) != 0;
   }
}
