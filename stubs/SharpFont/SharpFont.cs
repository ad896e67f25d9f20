// Stand-in for the SharpFont FreeType binding (not served by a package registry): a small
// P/Invoke binding to the system FreeType library (Debian libfreetype6, libfreetype.so.6), with
// only the members the PDF engine calls. Structure offsets are those of FreeType 2 on LP64.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace SharpFont
{
    internal static class FT
    {
        internal const string Lib = "libfreetype.so.6";

        [DllImport(Lib)] internal static extern int FT_Init_FreeType(out IntPtr library);
        [DllImport(Lib)] internal static extern int FT_Done_FreeType(IntPtr library);
        [DllImport(Lib)] internal static extern int FT_New_Face(IntPtr library, string path, IntPtr faceIndex, out IntPtr face);
        [DllImport(Lib)] internal static extern int FT_New_Memory_Face(IntPtr library, IntPtr data, IntPtr size, IntPtr faceIndex, out IntPtr face);
        [DllImport(Lib)] internal static extern int FT_Done_Face(IntPtr face);
        [DllImport(Lib)] internal static extern int FT_Set_Char_Size(IntPtr face, IntPtr width, IntPtr height, uint hres, uint vres);
        [DllImport(Lib)] internal static extern int FT_Set_Charmap(IntPtr face, IntPtr charmap);
        [DllImport(Lib)] internal static extern uint FT_Get_Char_Index(IntPtr face, UIntPtr charcode);
        [DllImport(Lib)] internal static extern uint FT_Get_Name_Index(IntPtr face, string name);
        [DllImport(Lib)] internal static extern UIntPtr FT_Get_First_Char(IntPtr face, out uint glyphIndex);
        [DllImport(Lib)] internal static extern UIntPtr FT_Get_Next_Char(IntPtr face, UIntPtr charcode, out uint glyphIndex);
        [DllImport(Lib)] internal static extern int FT_Load_Glyph(IntPtr face, uint glyphIndex, int flags);
        [DllImport(Lib)] internal static extern int FT_Get_Glyph(IntPtr slot, out IntPtr glyph);
        [DllImport(Lib)] internal static extern void FT_Done_Glyph(IntPtr glyph);
        [DllImport(Lib)] internal static extern int FT_Glyph_Stroke(ref IntPtr glyph, IntPtr stroker, bool destroy);
        [DllImport(Lib)] internal static extern int FT_Glyph_To_Bitmap(ref IntPtr glyph, int renderMode, IntPtr origin, bool destroy);
        [DllImport(Lib)] internal static extern int FT_Stroker_New(IntPtr library, out IntPtr stroker);
        [DllImport(Lib)] internal static extern void FT_Stroker_Set(IntPtr stroker, IntPtr radius, int lineCap, int lineJoin, IntPtr miterLimit);
        [DllImport(Lib)] internal static extern void FT_Stroker_Done(IntPtr stroker);

        internal static void Check(int error)
        {
            if (error != 0)
                throw new FreeTypeException(error);
        }
    }

    internal class FreeTypeException : Exception
    {
        public FreeTypeException(int error)
            : base("FreeType error " + error)
        {
            Error = error;
        }

        public int Error { get; private set; }
    }

    internal struct Fixed26Dot6
    {
        private int value;

        public Fixed26Dot6(int value) { this.value = value << 6; }
        public Fixed26Dot6(float value) { this.value = (int)(value * 64); }
        public Fixed26Dot6(double value) { this.value = (int)(value * 64); }

        public int Value { get { return value; } }

        internal static Fixed26Dot6 FromRawValue(int raw) { Fixed26Dot6 f = new Fixed26Dot6(); f.value = raw; return f; }

        public static explicit operator Fixed26Dot6(int i) { return new Fixed26Dot6(i); }
        public static explicit operator Fixed26Dot6(float f) { return new Fixed26Dot6(f); }
        public static explicit operator Fixed26Dot6(double d) { return new Fixed26Dot6(d); }
        public static explicit operator float(Fixed26Dot6 f) { return f.value / 64f; }
        public static explicit operator double(Fixed26Dot6 f) { return f.value / 64.0; }
        public static explicit operator int(Fixed26Dot6 f) { return f.value >> 6; }
        public static bool operator ==(Fixed26Dot6 a, Fixed26Dot6 b) { return a.value == b.value; }
        public static bool operator !=(Fixed26Dot6 a, Fixed26Dot6 b) { return a.value != b.value; }
        public override bool Equals(object obj) { return obj is Fixed26Dot6 && ((Fixed26Dot6)obj).value == value; }
        public override int GetHashCode() { return value; }
    }

    internal struct Fixed16Dot16
    {
        private int value;

        public Fixed16Dot16(int value) { this.value = value << 16; }

        public int Value { get { return value; } }
    }

    internal struct FTVector26Dot6
    {
        public Fixed26Dot6 X;
        public Fixed26Dot6 Y;
    }

    internal enum LoadFlags
    {
        Default = 0,
        Render = 4
    }

    internal enum LoadTarget
    {
        Normal = 0,
        Light = 1 << 16,
        Mono = 2 << 16
    }

    internal enum RenderMode
    {
        Normal = 0,
        Light = 1,
        Mono = 2
    }

    internal enum GlyphFormat : uint
    {
        None = 0,
        Bitmap = 0x62697473,
        Outline = 0x6F75746C
    }

    internal enum StrokerLineCap
    {
        Butt = 0,
        Round = 1,
        Square = 2
    }

    internal enum StrokerLineJoin
    {
        Round = 0,
        Bevel = 1,
        MiterVariable = 2
    }

    internal class Library : IDisposable
    {
        internal IntPtr Reference;

        public Library()
        {
            FT.Check(FT.FT_Init_FreeType(out Reference));
        }

        public void Dispose()
        {
            if (Reference != IntPtr.Zero)
                FT.FT_Done_FreeType(Reference);
            Reference = IntPtr.Zero;
        }
    }

    internal class Face : IDisposable
    {
        private IntPtr face;
        private IntPtr memory;

        public Face(Library library, byte[] data, int faceIndex)
        {
            memory = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, memory, data.Length);
            int error = FT.FT_New_Memory_Face(library.Reference, memory, new IntPtr(data.Length), new IntPtr(faceIndex), out face);
            if (error != 0)
            {
                Marshal.FreeHGlobal(memory);
                memory = IntPtr.Zero;
                throw new FreeTypeException(error);
            }
        }

        public Face(Library library, string path, int faceIndex)
        {
            FT.Check(FT.FT_New_Face(library.Reference, path, new IntPtr(faceIndex), out face));
        }

        public int GlyphCount
        {
            get { return (int)Marshal.ReadInt64(face, 32); }
        }

        public int CharmapsCount
        {
            get { return Marshal.ReadInt32(face, 72); }
        }

        public CharMap[] CharMaps
        {
            get
            {
                CharMap[] result = new CharMap[CharmapsCount];
                IntPtr array = Marshal.ReadIntPtr(face, 80);
                for (int i = 0; i < result.Length; i++)
                    result[i] = new CharMap(Marshal.ReadIntPtr(array, i * IntPtr.Size));
                return result;
            }
        }

        public CharMap CharMap
        {
            get
            {
                IntPtr charmap = Marshal.ReadIntPtr(face, 168);
                return charmap == IntPtr.Zero ? null : new CharMap(charmap);
            }
        }

        public GlyphSlot Glyph
        {
            get { return new GlyphSlot(Marshal.ReadIntPtr(face, 152)); }
        }

        public void SetCharSize(Fixed26Dot6 width, Fixed26Dot6 height, uint horizontalResolution, uint verticalResolution)
        {
            FT.Check(FT.FT_Set_Char_Size(face, new IntPtr(width.Value), new IntPtr(height.Value), horizontalResolution, verticalResolution));
        }

        public void SetCharmap(CharMap charmap)
        {
            FT.Check(FT.FT_Set_Charmap(face, charmap.Reference));
        }

        public uint GetCharIndex(uint charcode)
        {
            return FT.FT_Get_Char_Index(face, new UIntPtr(charcode));
        }

        public uint GetNameIndex(string name)
        {
            return FT.FT_Get_Name_Index(face, name);
        }

        public uint GetFirstChar(out uint glyphIndex)
        {
            return (uint)FT.FT_Get_First_Char(face, out glyphIndex);
        }

        public uint GetNextChar(uint charcode, out uint glyphIndex)
        {
            return (uint)FT.FT_Get_Next_Char(face, new UIntPtr(charcode), out glyphIndex);
        }

        public void LoadGlyph(uint glyphIndex, LoadFlags flags, LoadTarget target)
        {
            FT.Check(FT.FT_Load_Glyph(face, glyphIndex, (int)flags | (int)target));
        }

        public void Dispose()
        {
            if (face != IntPtr.Zero)
                FT.FT_Done_Face(face);
            face = IntPtr.Zero;
            if (memory != IntPtr.Zero)
                Marshal.FreeHGlobal(memory);
            memory = IntPtr.Zero;
        }
    }

    internal class CharMap
    {
        internal IntPtr Reference;

        internal CharMap(IntPtr reference)
        {
            Reference = reference;
        }

        public TrueType.PlatformId PlatformId
        {
            get { return (TrueType.PlatformId)(ushort)Marshal.ReadInt16(Reference, 12); }
        }

        public ushort EncodingId
        {
            get { return (ushort)Marshal.ReadInt16(Reference, 14); }
        }
    }

    internal class GlyphMetrics
    {
        private IntPtr metrics;

        internal GlyphMetrics(IntPtr metrics)
        {
            this.metrics = metrics;
        }

        private Fixed26Dot6 Read(int index)
        {
            return Fixed26Dot6.FromRawValue((int)Marshal.ReadInt64(metrics, index * 8));
        }

        public Fixed26Dot6 Width { get { return Read(0); } }
        public Fixed26Dot6 Height { get { return Read(1); } }
        public Fixed26Dot6 HorizontalBearingX { get { return Read(2); } }
        public Fixed26Dot6 HorizontalBearingY { get { return Read(3); } }
        public Fixed26Dot6 HorizontalAdvance { get { return Read(4); } }
    }

    internal class GlyphSlot
    {
        private IntPtr slot;

        internal GlyphSlot(IntPtr slot)
        {
            this.slot = slot;
        }

        public GlyphMetrics Metrics
        {
            get { return new GlyphMetrics(slot + 48); }
        }

        public Glyph GetGlyph()
        {
            IntPtr glyph;
            FT.Check(FT.FT_Get_Glyph(slot, out glyph));
            return new Glyph(glyph);
        }
    }

    internal class Glyph : IDisposable
    {
        private IntPtr glyph;

        internal Glyph(IntPtr glyph)
        {
            this.glyph = glyph;
        }

        public GlyphFormat Format
        {
            get { return (GlyphFormat)(uint)Marshal.ReadInt32(glyph, 16); }
        }

        public void Stroke2(Stroker stroker, bool destroy)
        {
            FT.Check(FT.FT_Glyph_Stroke(ref glyph, stroker.Reference, destroy));
        }

        public void ToBitmap(RenderMode renderMode, FTVector26Dot6 origin, bool destroy)
        {
            IntPtr vector = Marshal.AllocHGlobal(16);
            try
            {
                Marshal.WriteInt64(vector, 0, origin.X.Value);
                Marshal.WriteInt64(vector, 8, origin.Y.Value);
                FT.Check(FT.FT_Glyph_To_Bitmap(ref glyph, (int)renderMode, vector, destroy));
            }
            finally
            {
                Marshal.FreeHGlobal(vector);
            }
        }

        public BitmapGlyph ToBitmapGlyph()
        {
            return new BitmapGlyph(glyph);
        }

        public void Dispose()
        {
            if (glyph != IntPtr.Zero)
                FT.FT_Done_Glyph(glyph);
            glyph = IntPtr.Zero;
        }
    }

    internal class BitmapGlyph
    {
        private IntPtr glyph;

        internal BitmapGlyph(IntPtr glyph)
        {
            this.glyph = glyph;
        }

        public FTBitmap Bitmap
        {
            get { return new FTBitmap(glyph + 48); }
        }
    }

    internal class FTBitmap
    {
        private IntPtr bitmap;

        internal FTBitmap(IntPtr bitmap)
        {
            this.bitmap = bitmap;
        }

        /// <summary>
        /// The glyph coverage as a 32 bpp bitmap of the given colour (coverage becomes alpha).
        /// </summary>
        public Image ToGdipBitmap(Color color)
        {
            int rows = Marshal.ReadInt32(bitmap, 0);
            int width = Marshal.ReadInt32(bitmap, 4);
            int pitch = Marshal.ReadInt32(bitmap, 8);
            IntPtr buffer = Marshal.ReadIntPtr(bitmap, 16);
            byte pixelMode = Marshal.ReadByte(bitmap, 26);
            Bitmap result = new Bitmap(Math.Max(1, width), Math.Max(1, rows), PixelFormat.Format32bppArgb);
            if (width == 0 || rows == 0)
                return result;
            BitmapData data = result.LockBits(new Rectangle(0, 0, width, rows), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            byte[] pixels = new byte[data.Stride * rows];
            byte[] line = new byte[Math.Abs(pitch)];
            for (int y = 0; y < rows; y++)
            {
                Marshal.Copy(buffer + y * pitch, line, 0, line.Length);
                for (int x = 0; x < width; x++)
                {
                    int coverage = pixelMode == 1 ? (((line[x >> 3] >> (7 - (x & 7))) & 1) * 255) : line[x];
                    int p = y * data.Stride + x * 4;
                    pixels[p] = color.B;
                    pixels[p + 1] = color.G;
                    pixels[p + 2] = color.R;
                    pixels[p + 3] = (byte)(coverage * color.A / 255);
                }
            }
            Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
            result.UnlockBits(data);
            return result;
        }
    }

    internal class Stroker : IDisposable
    {
        internal IntPtr Reference;

        public Stroker(Library library)
        {
            FT.Check(FT.FT_Stroker_New(library.Reference, out Reference));
        }

        public void Set(int radius, StrokerLineCap lineCap, StrokerLineJoin lineJoin, Fixed16Dot16 miterLimit)
        {
            FT.FT_Stroker_Set(Reference, new IntPtr(radius), (int)lineCap, (int)lineJoin, new IntPtr(miterLimit.Value));
        }

        public void Dispose()
        {
            if (Reference != IntPtr.Zero)
                FT.FT_Stroker_Done(Reference);
            Reference = IntPtr.Zero;
        }
    }
}

namespace SharpFont.TrueType
{
    internal enum PlatformId : ushort
    {
        AppleUnicode = 0,
        Macintosh = 1,
        Iso = 2,
        Microsoft = 3,
        Adobe = 7
    }
}
