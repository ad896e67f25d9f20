/*
 * Loads one font face from an in-memory font through native FreeType and renders its glyphs into
 * 32-bit ARGB bitmaps in a requested colour. Every native call has a 32-bit and a 64-bit entry
 * point, and the wrapper picks one by IntPtr.Size. The expected order is to construct, optionally
 * call SetCharmap, call SetFontSize, and then call getGlyph as often as needed. Free releases the
 * face, then the library, then the unmanaged copy of the font bytes. FreeType reads a memory face
 * straight from that copy, so it must outlive the face. After native calls the managed FaceRec and
 * GlyphSlotRec copies are re-read, because FreeType updates the native structures in place.
 */
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System;
namespace PDFCore.Font
{
      using PDFCore.Utils;
    using PDFCore.Font.FreeType;
    class FreeTypeWrapper
    {
        IntPtr library = IntPtr.Zero;
        IntPtr face = IntPtr.Zero;
        /// <summary>
        /// Managed snapshot of the native face record; it is only current right after one of the
        /// PtrToStructure reads.
        /// </summary>
        FaceRec Face = new FaceRec();
        /// <summary>
        /// Snapshot of the face's glyph slot, filled by each getGlyph call and read by
        /// makeDotNetGlyph.
        /// </summary>
        GlyphSlotRec GlyphSlot = new GlyphSlotRec();
        /// <summary>
        /// When false, glyphs load with LOAD_MONOCHROME and render as 1-bit coverage, so every
        /// pixel is either fully opaque or fully transparent.
        /// </summary>
        public bool AntiAliasEnabled = true;
        public string name = "";
        int fontSizeWidth;
        int fontSizeHeight;
        /// <summary>
        /// Unmanaged copy of the font bytes that FreeType reads the face from; it is released only
        /// in Free.
        /// </summary>
        IntPtr file = IntPtr.Zero;

        /// <summary>
        /// Copies the font bytes to unmanaged memory, initialises a library instance and opens face
        /// 0 of the font. Any non-zero FreeType error becomes a PDFException, with the message
        /// looked up in FT.ErrorStrings by the error code.
        /// </summary>
        public FreeTypeWrapper(Byte[] ba, string name)
        {
            this.name = name;
            int error;
            file = Marshal.AllocHGlobal(ba.Length);
            Marshal.Copy(ba, 0, file, ba.Length);
            if (IsX86())
            {
                error = FT.Init_FreeType(out library);
                if (error != 0)
                    throw new PDFException("Cannot initialize font library: " + FT.ErrorStrings[error]);
                error = FT.New_Memory_Face(library, file, ba.Length, 0, out face);
                if (error != 0)
                    throw new PDFException("Cannot load face:" + FT.ErrorStrings[error]);
            }
            else
            {
                error = FT.Init_FreeType64(out library);
                if (error != 0)
                    throw new PDFException("Cannot initialize font library: " + FT.ErrorStrings[error]);
                error = FT.New_Memory_Face64(library, file, ba.Length, 0, out face);
                if (error != 0)
                    throw new PDFException("Cannot load face: " + FT.ErrorStrings[error]);
            }
            Face = (FaceRec)Marshal.PtrToStructure(face, typeof(FaceRec));
        }

        bool IsX86()
        {
            // A 4-byte pointer means a 32-bit process, which selects the FT entry points without
            // the 64 suffix.
            return IntPtr.Size == 4;
        }

        /// <summary>
        /// The face is released before its owning library, and the font bytes are released last
        /// because the face reads from them.
        /// </summary>
        public void Free()
        {
            switch (IntPtr.Size)
            {
                case 4:
                    FT.Done_Face(face);
                    FT.Done_FreeType(library);
                    break;
                case 8:
                    FT.Done_Face64(face);
                    FT.Done_FreeType64(library);
                    break;
            }
            Marshal.FreeHGlobal(file);
        }

        public void SetFontSize(double advance)
        {
            this.SetFontSize(advance, advance);
        }

        /// <summary>
        /// Walks the charmap in character-code order and returns the glyph index that FreeType
        /// writes into num[0] for the ix-th code, counting from 1. For ix = 3, the first code comes
        /// from Get_First_Char, and the second Get_Next_Char call brings cnt to 3 and returns that
        /// code's glyph index. An ix of 0, or one past the walk limit of NumGlyphs steps, gives 0.
        /// </summary>
        public uint findIndex(uint ix)
        {

            uint[] num = new uint[1];
            uint ret = 0;
            if (IntPtr.Size == 4)
                ret = FT.Get_First_Char(face, num);
            else
                ret = FT.Get_First_Char64(face, num);

            if (ix == 1)
                return num[0];

            uint cnt = 1;
            int count = this.NumGlyphs;
            while (cnt <= count)
            {
                if (IntPtr.Size == 4)
                    ret = FT.Get_Next_Char(face, ret, num);
                else
                    ret = FT.Get_Next_Char64(face, ret, num);
                cnt++;
                if (cnt == ix)
                    return num[0];
            }
            return 0;
        }

        /// <summary>
        /// Sizes are rounded to whole units and passed to FreeType as a character size in 26.6
        /// fixed point at 96 dpi. For example, 12 becomes 768 and renders at 12 × 96 / 72 = 16
        /// pixels. A FreeType error becomes a PDFException.
        /// </summary>
        public void SetFontSize(double pixelwidth, double pixelheight)
        {
            fontSizeWidth = PDFUtils.PDFCoordinateRound(pixelwidth);
            fontSizeHeight = PDFUtils.PDFCoordinateRound(pixelheight);
            int error;
            if (IsX86())
            {
                if ((error = FT.Set_Char_Size(face,
                                    fontSizeWidth * 64,
                                    fontSizeHeight * 64,
                                    (uint)96,
                                    (uint)96)) != 0)
                    throw new PDFException("Cannot set font size: " + FT.ErrorStrings[error]);
            }
            else
            {
                if ((error = FT.Set_Char_Size64(face,
                                   fontSizeWidth * 64,
                                   fontSizeHeight * 64,
                                   (uint)96,
                                   (uint)96)) != 0)
                    throw new PDFException("Cannot set font size: " + FT.ErrorStrings[error]);
            }
        }

        /// <summary>
        /// Maps a character code through the currently selected charmap; FreeType returns 0 for
        /// codes it cannot map.
        /// </summary>
        public uint getCharIndex(UInt32 i)
        {
            if (IsX86())
                return FT.Get_Char_Index(face, i);
            else
                return FT.Get_Char_Index64(face, i);
        }

        /// <summary>
        /// Re-reads the face record because SetCharmap changes the native charmap pointer; without
        /// a loaded face the result is false.
        /// </summary>
        public bool CharmapSelected
        {
            get
            {
                if (face == IntPtr.Zero)
                    return false;
                Face = (FaceRec)Marshal.PtrToStructure(face, typeof(FaceRec));
                return Face.charmap != IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reads the platform ID of the selected charmap from the native record, or -1 when no
        /// charmap is selected.
        /// </summary>
        public int CharmapPlatformID
        {
            get
            {
                if (!CharmapSelected)
                    return -1;
                return ((CharMapRec)Marshal.PtrToStructure(Face.charmap, typeof(CharMapRec))).platform_id;
            }
        }

        public int CharmapEncodingID
        {
            get
            {
                if (!CharmapSelected)
                    return -1;
                return ((CharMapRec)Marshal.PtrToStructure(Face.charmap, typeof(CharMapRec))).encoding_id;
            }
        }

        public int NumGlyphs
        {
            get
            {
                if (face == IntPtr.Zero)
                    return -1;
                Face = (FaceRec)Marshal.PtrToStructure(face, typeof(FaceRec));
                return Face.num_glyphs;
            }
        }

        public int NumCharmaps
        {
            get
            {
                if (face == IntPtr.Zero)
                    return -1;
                Face = (FaceRec)Marshal.PtrToStructure(face, typeof(FaceRec));
                return Face.num_charmaps;
            }
        }

        /// <summary>
        /// Rejects indexes at or above the face's charmap count before calling FreeType, and
        /// reports any FreeType error as false rather than throwing.
        /// </summary>
        public bool SetCharmap(int index)
        {
            int error = 0;
            if (index >= NumCharmaps)
                return false;

            switch (IntPtr.Size)
            {
                case 4:
                    error = FT.Set_Charmap_Index(face, index);
                    break;
                case 8:
                    error = FT.Set_Charmap_Index64(face, index);
                    break;
            }

            if (error != 0)
                return false;
            return true;
        }

        /// <summary>
        /// Looks a glyph up by PostScript name, dropping a leading "/" as PDF name syntax writes
        /// it. The name goes to FreeType as a zero-terminated signed-byte array; the final element
        /// stays 0, so "/A" becomes {65, 0}. A character above 127 makes Convert.ToSByte throw
        /// OverflowException. An unknown name gives glyph index 0, and the method then returns
        /// null.
        /// </summary>
        public FreeTypeGlyph getGlyph(string glyphname, Color color)
        {
            string s = glyphname;
            if (PDFUtils.StartsWith(s, "/"))
                s = s.Substring(1);

            sbyte[] by = new sbyte[s.Length + 1];
            int i = 0;
            for (i = 0; i < s.Length; i++)
                by[i] = Convert.ToSByte(s[i]);
            uint glyphindex = 0;
            if (IsX86())
                glyphindex = FT.Get_Name_Index(face, by);
            else
                glyphindex = FT.Get_Name_Index64(face, by);
            if (glyphindex == 0)
                return null;
            return getGlyph(glyphindex, color);
        }

        public FreeTypeGlyph getGlyph(uint glyphindex, Color color)
        {
            int error;
            // LOAD_RENDER makes FreeType leave a rendered bitmap in the glyph slot, which
            // makeDotNetGlyph converts.
            int flags = FT.LOAD_RENDER;

            if (!AntiAliasEnabled)
                flags |= FT.LOAD_MONOCHROME;

            if (IsX86())
                error = FT.Load_Glyph(face, glyphindex, flags);
            else
                error = FT.Load_Glyph64(face, glyphindex, flags);
            if (error != 0)
                return null;

            // The face is read first because the slot's address comes from Face.glyph.
            Face = (FaceRec)Marshal.PtrToStructure(face, typeof(FaceRec));
            GlyphSlot = (GlyphSlotRec)Marshal.PtrToStructure(Face.glyph, typeof(GlyphSlotRec));
            return makeDotNetGlyph(color);
        }

        /// <summary>
        /// Maps the character through the selected charmap and returns null when it is unmapped.
        /// Error code 6 from Load_Glyph also yields null, while any other error throws. If the slot
        /// still holds an outline rather than a bitmap, the glyph is rendered explicitly before
        /// conversion.
        /// </summary>
        public FreeTypeGlyph getGlyph(char ch, Color color)
        {
            int error = 0;
            UInt32 glyphindex = 0;
            var charCode = Convert.ToUInt32(ch);
            int flags = FT.LOAD_RENDER;

            if (!AntiAliasEnabled)
                flags |= FT.LOAD_MONOCHROME;

            if (IsX86())
            {
                glyphindex = FT.Get_Char_Index(face, charCode);
                if (glyphindex == 0)
                    return null;

                if ((error = FT.Load_Glyph(face, glyphindex, flags)) != 0)
                {
                    if (error == 6)
                        return null;
                    throw new Exception("Cannot load Glyph");
                }
            }
            else
            {
                glyphindex = FT.Get_Char_Index64(face, charCode);
                if (glyphindex == 0)
                    return null;
                if ((error = FT.Load_Glyph64(face, glyphindex, flags)) != 0)
                {
                    if (error == 6)
                        return null;
                    throw new Exception("Cannot load Glyph" + FT.ErrorStrings[error]);
                }
            }
            Face = (FaceRec)Marshal.PtrToStructure(face, typeof(FaceRec));
            GlyphSlot = (GlyphSlotRec)Marshal.PtrToStructure(Face.glyph, typeof(GlyphSlotRec));
            if (GlyphSlot.format != Glyph_Format.GLYPH_FORMAT_BITMAP)
            {
                if (IsX86())
                {
                    if ((error = FT.Render_Glyph(ref GlyphSlot, Render_Mode.RENDER_MODE_NORMAL)) != 0)
                        throw new Exception("Cannot render Glyph");
                }
                else
                {
                    if ((error = FT.Render_Glyph64(ref GlyphSlot, Render_Mode.RENDER_MODE_NORMAL)) != 0)
                        throw new Exception("Cannot render Glyph");
                }
                // Both structures are read again after rendering so the bitmap fields in GlyphSlot
                // describe the rendered image.
                Face = (FaceRec)Marshal.PtrToStructure(face, typeof(FaceRec));
                GlyphSlot = (GlyphSlotRec)Marshal.PtrToStructure(Face.glyph, typeof(GlyphSlotRec));
            }
            return makeDotNetGlyph(color);
        }

        /// <summary>
        /// Builds a Bitmap of the slot's width and rows in which every pixel takes the colour's RGB
        /// and uses the glyph coverage as alpha. The bytes are written in B, G, R, A order, the
        /// in-memory layout of Format32bppArgb. Returns null when pitch × rows is 0, as for a glyph
        /// with an empty bitmap.
        /// </summary>
        private FreeTypeGlyph makeDotNetGlyph(Color color)
        {
            int height = GlyphSlot.bitmap.rows;
            int width = GlyphSlot.bitmap.width;

            bool mono = GlyphSlot.bitmap.pixel_mode == (int)Pixel_Mode.PIXEL_MODE_MONO;

            int buffersize = GlyphSlot.bitmap.pitch * height;
            if (buffersize != 0)
            {
                // Two spare bytes past the copied data let the mono bounds check below still read
                // the last real byte.
                byte[] buffer = new byte[buffersize + 2];
                Marshal.Copy(GlyphSlot.bitmap.buffer, buffer, 0, buffersize);
                Bitmap res = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                int buffpos = 0;
                byte curbyte = 0;
                int grayshift = 0;
                Rectangle lr = new Rectangle(0, 0, width, height);
                System.Drawing.Imaging.BitmapData bd = res.LockBits(lr, System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                // Padding bytes at the end of each mono row that the pixel loop does not consume.
                // For width 10 and pitch 4 this is (32 − 10) / 8 = 2, which plus the 2 bytes read
                // for 10 bits makes up the 4-byte pitch.
                int extrabytes = (GlyphSlot.bitmap.pitch * 8 - width) / 8;

                for (int i = 0; i < height; i++)
                {
                    // A full stride is copied per row, so bytes beyond width × 4 stay zero and
                    // come out fully transparent.
                    byte[] lineBytes = new byte[bd.Stride];
                    int linepos;
                    int graybit;
                    int u = 0;
                    linepos = 0;
                    for (u = 0; u < width; u++)
                    {
                        if (mono)
                        {
                            if (grayshift == 0)
                            {
                                if ((buffpos + 1) > (buffer.Length - 1))
                                    break;

                                curbyte = buffer[buffpos++];
                            }
                            // Mono pixels are packed most significant bit first, so bit 7 −
                            // grayshift of the current byte is this pixel's coverage, scaled to 0
                            // or 255.
                            graybit = (curbyte >> (7 - grayshift)) & 1;

                            lineBytes[linepos++] = color.B;
                            lineBytes[linepos++] = color.G;
                            lineBytes[linepos++] = color.R;
                            lineBytes[linepos++] = (byte)(graybit * 255);

                            grayshift++;
                            if (grayshift == 8)
                                grayshift = 0;
                        }
                        else
                        {
                            curbyte = buffer[buffpos];
                            lineBytes[linepos++] = color.B;
                            lineBytes[linepos++] = color.G;
                            lineBytes[linepos++] = color.R;
                            lineBytes[linepos++] = curbyte;
                            buffpos++;
                        }
                    }
                    // Scan0 plus the row offset is computed as a 32- or 64-bit integer to match
                    // the process pointer size.
                    if (IsX86())
                        Marshal.Copy(lineBytes, 0, (IntPtr)(bd.Scan0.ToInt32() + (i * bd.Stride)), lineBytes.Length);
                    else
                        Marshal.Copy(lineBytes, 0, (IntPtr)(bd.Scan0.ToInt64() + (i * bd.Stride)), lineBytes.Length);
                    if (mono)
                    {
                        if (extrabytes > 0)
                            buffpos += extrabytes;

                        // Each mono row starts on a fresh byte, so the bit position is reset after
                        // skipping the padding.
                        grayshift = 0;
                    }
                }
                res.UnlockBits(bd);
                // bitmap_left and bitmap_top are the bitmap's offsets from the pen position, taken
                // from the same slot snapshot as the pixels.
                return new FreeTypeGlyph(res, GlyphSlot.bitmap_left, GlyphSlot.bitmap_top);

            }
            return null;
        }
    }
}
