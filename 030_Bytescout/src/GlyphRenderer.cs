using System;
using System.Drawing;
using SharpFont;

/// <summary>
/// Pairs a rendered glyph bitmap with the slot's horizontal bearings, which place the bitmap
/// relative to the pen position; Dispose hands the bitmap to PdfUtil.SafeDispose.
/// </summary>
class GlyphImage : IDisposable
{
    public Bitmap Image;
    public double BearingX;
    public double BearingY;
    public GlyphImage(Bitmap _image, double _HorizontalBearingX, double _HorizontalBearingY)
    {
        BearingX = _HorizontalBearingX * 1;
        BearingY = _HorizontalBearingY * 1;
        Image = _image;
    }

    public void Dispose()
    {
        PdfUtil.SafeDispose(ref Image);
    }
}
class GlyphLoader
{
    /// <summary>
    /// Shared by every caller and read on each glyph load; it picks the FreeType load target.
    /// </summary>
    internal static LoadTargetMode LoadMode;

    /// <summary>
    /// Tries the charmaps from index onward until the face accepts one, and returns that position,
    /// or charMaps.Length if none is accepted. For example, if entry 0 throws and entry 1 is
    /// accepted, it returns 1.
    /// </summary>
    public static int FaceSetCharmap(Face face, CharMap[] charMaps, int index)
    {
        while (index < charMaps.Length)
        {
            try
            {
                face.SetCharmap(charMaps[index]);
                break;
            }
            catch (FreeTypeException e)
            {
                ++index;
            }
        }
        return index;

    }
    /// <summary>
    /// Returns the face's own glyph slot rather than a copy, so the next load on the same face
    /// overwrites it. Callers must use the result before loading another glyph.
    /// </summary>
    public static GlyphSlot getGlyphSlot(uint glyphindex, Face face)
    {
        try
        {
            switch (LoadMode)
            {
                case LoadTargetMode.Light:
                    face.LoadGlyph(glyphindex, LoadFlags.Default, LoadTarget.Light);
                    break;
                case LoadTargetMode.Normal:
                    face.LoadGlyph(glyphindex, LoadFlags.Default, LoadTarget.Normal);
                    break;
                // Only Mono passes LoadFlags.Render, so the slot holds a rendered monochrome
                // bitmap straight after loading.
                case LoadTargetMode.Mono:
                    face.LoadGlyph(glyphindex, LoadFlags.Render, LoadTarget.Mono);
                    break;
                default:
                    break;
            }
            
        }
        catch (FreeTypeException e)
        {
            return null;
        }
        GlyphSlot g = face.Glyph;
        // Zero-width glyphs, such as blanks with no outline, count as nothing to draw and give
        // null, just like a load error.
        if (g.Metrics.Width == 0)
            return null;

        return g;
    }
    public static GlyphSlot getGlyphSlot(string glyphname, Face face)
    {
        // A PDF name such as "/space" is looked up as "space".
        if (PdfUtil.StartsWith(glyphname, "/"))
        {
            glyphname = glyphname.Substring(1);
        }
        uint uiSlot = face.GetNameIndex(glyphname);
        // FreeType returns index 0 when the name or code is not found.
        if (uiSlot == 0)
            return null;
        return getGlyphSlot(uiSlot, face);

    }
    public static GlyphSlot getGlyphSlot(char ch, Face face)
    {
        uint uiSlot = face.GetCharIndex(Convert.ToUInt32(ch));
        if (uiSlot == 0)
            return null;
        return getGlyphSlot(uiSlot, face);
    }
    /// <summary>
    /// Walks the active charmap in code order and returns the glyph index of the ix-th entry,
    /// counting from 1. For ix = 3, the loop calls GetNextChar twice. ix = 0, or a position past
    /// the end, falls through to 0.
    /// </summary>
    public static uint findIndex(uint ix, Face face)
    {
        uint ch = face.GetFirstChar(out uint gindex);
        if (ix == 1)
            return gindex;

        uint j = 1;
        for (; j <= face.GlyphCount; )
        {

            ch = face.GetNextChar(ch, out gindex);
            ++j;
            if (j == ix)
            {
                return gindex;
            }

        }
        return 0;
    }
    public static GlyphImage makeDotNetGlyph(Library library, GlyphSlot glyphSlot, Color color, Color color2, int textMode, double outlineWidth, double width)
    {
        // Text mode 3 yields no image, and so does a glyph with zero height.
        if (glyphSlot.Metrics.Height == 0 || textMode == 3) return null; 
        Glyph glyph = glyphSlot.GetGlyph();
        Bitmap bitmap;
        switch (textMode)
        {
            case 1://FillAndOutline
                Stroker stroker = new Stroker(library);
                // The stroker radius is in 26.6 fixed point, so 64 means one pixel.
                stroker.Set(64, StrokerLineCap.Round, StrokerLineJoin.Round, new Fixed16Dot16(0));
                glyph.Stroke2(stroker, true);
                glyph.ToBitmap(RenderMode.Normal, default, true);
                bitmap = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color2);
                stroker.Dispose();
                break;
            case 2://OutlineText
                Stroker strokerOutline = new Stroker(library);
                try
                {
                    // Only outline glyphs can be stroked, so a bitmap glyph jumps to the catch and
                    // is filled plainly in color.
                    if (!(glyph.Format == GlyphFormat.Outline)) throw new Exception();
                    strokerOutline.Set((int)(outlineWidth * 64), StrokerLineCap.Round, StrokerLineJoin.Round, new Fixed16Dot16(0));
                    if (color.ToArgb() == color2.ToArgb())
                    {
                        // When both colours match, only the outer border is drawn, as a single
                        // bitmap.
                        glyph = glyph.StrokeBorder(strokerOutline, false, true);
                        glyph.ToBitmap(RenderMode.Normal, default, true);
                        bitmap = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color);
                    }
                    else
                    {
                        glyph.ToBitmap(RenderMode.Normal, default, true);
                        bitmap = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color);
                        glyph.Dispose();
                        glyph = glyphSlot.GetGlyph();
                        glyph.Stroke2(strokerOutline, true);
                        glyph.ToBitmap(RenderMode.Normal, default, true);
                        Bitmap bitmapOutline = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color2);
                        Bitmap backgroundBitmap = new Bitmap(bitmapOutline.Width, bitmapOutline.Height);
                        // The stroked bitmap is larger than the filled one, so the fill is centred
                        // inside it. For example, 14 against 10 gives an offset of 2. The outline
                        // is then drawn over the fill.
                        float x = (bitmapOutline.Width - bitmap.Width) / 2.0f;
                        float y = (bitmapOutline.Height - bitmap.Height) / 2.0f;
                        using (Graphics graphics = Graphics.FromImage(backgroundBitmap))
                        {
                            graphics.DrawImage(bitmap, x, y, bitmap.Width, bitmap.Height);
                            graphics.DrawImage(bitmapOutline, 0, 0, bitmapOutline.Width, bitmapOutline.Height);
                        }
                        bitmap.Dispose();
                        bitmapOutline.Dispose();
                        bitmap = backgroundBitmap;
                    }

                }
                catch (Exception e)
                {
                    glyph.ToBitmap(RenderMode.Normal, default, true);
                    bitmap = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color);
                }
                strokerOutline.Dispose();
                break;
            default:
                glyph.ToBitmap(RenderMode.Normal, default, true);
                bitmap = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color);
                // The glyph is narrowed only when a target width is given and the rendered bitmap
                // is wider. For example, width 8 against 10 pixels gives a scale of 0.8, or 52428
                // in 16.16 form. Height stays unscaled.
                if (width != 0 && width < bitmap.Width)
                {
                    double scalexy = width / (double)bitmap.Width;
                    FTMatrix matrix = new FTMatrix((int)(scalexy * (1 << 16)), 0, 0, (1 << 16));
                    FTVector delta = new FTVector(new Fixed16Dot16(0), new Fixed16Dot16(0));
                    glyph.Dispose();
                    // A fresh glyph is taken from the slot because the old one was already
                    // rendered to a bitmap and can't be transformed.
                    glyph = glyphSlot.GetGlyph();
                    bitmap.Dispose();
                    glyph.Transform(matrix, delta);
                    glyph.ToBitmap(RenderMode.Normal, default, true);
                    bitmap = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color);
                }
                break;
        }



        glyph.Dispose();

        // The bearings come from the slot's metrics, so they ignore any stroke or scaling. The
        // returned GlyphImage takes ownership of the bitmap.
        return new GlyphImage(bitmap, glyphSlot.Metrics.HorizontalBearingX, glyphSlot.Metrics.HorizontalBearingY);
    }
}
