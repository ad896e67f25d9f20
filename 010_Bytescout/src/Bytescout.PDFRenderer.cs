/// <summary>
/// Loads FreeType glyphs through SharpFont and turns them into GDI+ drawing data.
/// FontCharMapOverrides holds a static table, filled once by its static constructor, that replaces
/// character-to-glyph lookups for two specific font names. GlyphLoader finds glyph slots by glyph
/// index, glyph name or character, using a shared static load mode. It then either renders a slot
/// into a colored bitmap with its bearings, wrapped in a disposable GlyphBitmap, or passes the slot
/// to GlyphOutlineDecomposer. The decomposer walks the outline through FreeType callbacks into a
/// GraphicsPath that is flipped vertically and scaled by 1000.
/// </summary>
internal class FontCharMapOverrides
{
    /// <summary>
    /// Keyed by the exact font name string, leading slash included; each inner map takes a
    /// character code to the glyph index used in place of the face's charmap result.
    /// </summary>
    public static System.Collections.Generic.Dictionary<string,System.Collections.Generic.Dictionary<int,uint>> CharMapOverrides;
    
    static FontCharMapOverrides()
    {
        System.Collections.Generic.Dictionary<string,System.Collections.Generic.Dictionary<int,uint>> overrides;
        overrides = new System.Collections.Generic.Dictionary<string,System.Collections.Generic.Dictionary<int,uint>>();
        System.Collections.Generic.Dictionary<int,uint> regular;
        regular = new System.Collections.Generic.Dictionary<int,uint>();
        regular.Add(56, 27);
        overrides.Add("/CCUAAB+AlbanyAMT,Regular", regular);
        System.Collections.Generic.Dictionary<int,uint> bold;
        bold = new System.Collections.Generic.Dictionary<int,uint>();
        bold.Add(45, 16);
        overrides.Add("/CCUAAC+AlbanyAMT,Bold", bold);
        FontCharMapOverrides.CharMapOverrides = overrides;
    }
    public FontCharMapOverrides()
    {
    }
    
}
/// <summary>
/// Owns the rendered bitmap; the bearings are the slot's horizontal bearings, used to place the
/// bitmap relative to the pen position.
/// </summary>
internal class GlyphBitmap : System.IDisposable
{
    public System.Drawing.Bitmap Bitmap;
    public double BearingX;
    public double BearingY;
    
    public GlyphBitmap(System.Drawing.Bitmap bitmap, double bearingX, double bearingY)
    {
        this.Bitmap = bitmap;
        this.BearingX = bearingX * 1d;
        this.BearingY = bearingY * 1d;
    }
    public void Dispose()
    {
        PdfValueParser.DisposeAndClear(ref this.Bitmap);
    }
}
/// <summary>
/// Holds per-call state (path, current point), so one instance should not decompose two glyphs at
/// the same time.
/// </summary>
internal class GlyphOutlineDecomposer
{
    private System.Drawing.Drawing2D.GraphicsPath path;
    private System.Drawing.PointF currentPoint;
    private SharpFont.OutlineFuncs _callbacks;
    private SharpFont.FTMatrix _flipMatrix;
    
    public GlyphOutlineDecomposer()
    {
        // In 16.16 fixed point, 65536 is 1.0, so this matrix keeps x and negates y.
        this._flipMatrix = new SharpFont.FTMatrix(65536, 0, 0, -65536);
        this._callbacks = new SharpFont.OutlineFuncs();
        this._callbacks.MoveFunction = new SharpFont.MoveToFunc(this.MoveToFunc);
        this._callbacks.LineFunction = new SharpFont.LineToFunc(this.LineToFunc);
        this._callbacks.ConicFunction = new SharpFont.ConicToFunc(this.ConicToFunc);
        this._callbacks.CubicFunction = new SharpFont.CubicToFunc(this.CubicToFunc);
    }
    public System.Drawing.Drawing2D.GraphicsPath Decompose(SharpFont.GlyphSlot glyphSlot)
    {
        // A fresh path per call; the callbacks append to this field.
        this.path = new System.Drawing.Drawing2D.GraphicsPath();
        SharpFont.Outline outline;
        outline = glyphSlot.Outline;
        SharpFont.BBox bbox;
        // The box is taken before flipping. After y becomes -y, translating by the old Top moves
        // the glyph's top edge to y=0, so y grows downward as in GDI+.
        bbox = outline.GetBBox();
        outline.Transform(this._flipMatrix);
        outline.Translate(0, bbox.Top);
        System.Runtime.InteropServices.GCHandle handle;
        // The handle is passed as the user pointer, and it is freed in finally even if Decompose
        // throws.
        handle = System.Runtime.InteropServices.GCHandle.Alloc((object)this);
        try
        {
            outline.Decompose(this._callbacks, (System.IntPtr)handle);
        }
        finally
        {
            handle.Free();
        }
        return this.path;
    }
    /// <summary>
    /// Only records the new start point and starts no new figure. Later segments join the same path
    /// figure. Returning 0 tells FreeType to continue.
    /// </summary>
    internal int MoveToFunc(ref SharpFont.FTVector to, System.IntPtr user)
    {
        this.currentPoint = new System.Drawing.PointF(to.X.ToSingle() * 1000f, to.Y.ToSingle() * 1000f);
        return 0;
    }
    internal int LineToFunc(ref SharpFont.FTVector to, System.IntPtr user)
    {
        System.Drawing.PointF end;
        end = new System.Drawing.PointF(to.X.ToSingle() * 1000f, to.Y.ToSingle() * 1000f);
        this.path.AddLine(this.currentPoint, end);
        this.currentPoint = new System.Drawing.PointF(end.X, end.Y);
        return 0;
    }
    internal int ConicToFunc(ref SharpFont.FTVector control, ref SharpFont.FTVector to, System.IntPtr user)
    {
        System.Drawing.PointF end, ctrl;
        ctrl = new System.Drawing.PointF(control.X.ToSingle() * 1000f, control.Y.ToSingle() * 1000f);
        end = new System.Drawing.PointF(to.X.ToSingle() * 1000f, to.Y.ToSingle() * 1000f);
        // Converts the quadratic segment to a cubic: c1 = p0 + 2/3(ctrl - p0), c2 = ctrl + 1/3(end
        // - ctrl). For p0=(0,0), ctrl=(3,3), end=(6,0), this gives c1=(2,2) and c2=(4,2).
        this.path.AddBezier(this.currentPoint, new System.Drawing.PointF(this.currentPoint.X+(ctrl.X-this.currentPoint.X)*2f/3f, this.currentPoint.Y+(ctrl.Y-this.currentPoint.Y)*2f/3f), new System.Drawing.PointF(ctrl.X+(end.X-ctrl.X)/3f, ctrl.Y+(end.Y-ctrl.Y)/3f), end);
        this.currentPoint = new System.Drawing.PointF(end.X, end.Y);
        return 0;
    }
    internal int CubicToFunc(ref SharpFont.FTVector control1, ref SharpFont.FTVector control2, ref SharpFont.FTVector to, System.IntPtr user)
    {
        System.Drawing.PointF ctrl1, ctrl2, end;
        ctrl1 = new System.Drawing.PointF(control1.X.ToSingle() * 1000f, control1.Y.ToSingle() * 1000f);
        ctrl2 = new System.Drawing.PointF(control2.X.ToSingle() * 1000f, control2.Y.ToSingle() * 1000f);
        end = new System.Drawing.PointF(to.X.ToSingle() * 1000f, to.Y.ToSingle() * 1000f);
        this.path.AddBezier(this.currentPoint, ctrl1, ctrl2, end);
        this.currentPoint = new System.Drawing.PointF(end.X, end.Y);
        return 0;
    }
}
internal class GlyphLoader
{
    /// <summary>
    /// Shared by all calls. For a value other than Light, Normal or Mono, no glyph is loaded, and
    /// face.Glyph is whatever the face last held.
    /// </summary>
    internal static Choice loadMode;
    
    /// <summary>
    /// Tries charmaps from index upward and returns the index of the first one FreeType accepts. If
    /// none is accepted, it returns charMaps.Length. For example, with three maps where the first
    /// two throw and the start is 0, it returns 2.
    /// </summary>
    public static int FaceSetCharmap(SharpFont.Face face, SharpFont.CharMap[] charMaps, int index)
    {
        while (index<charMaps.Length)
        {
            try
            {
                face.SetCharmap(charMaps[index]);
            }
            catch (SharpFont.FreeTypeException)
            {
                index = index + 1;
                continue;
            }
            break;
        }
        return index;
    }
    public static SharpFont.GlyphSlot getGlyphSlot(uint glyphindex, SharpFont.Face face)
    {
        SharpFont.GlyphSlot glyph;
        try
        {
            switch (GlyphLoader.loadMode)
            {
                case Choice.Light:
                    face.LoadGlyph(glyphindex, SharpFont.LoadFlags.Default, SharpFont.LoadTarget.Light);
                    break;
                case Choice.Normal:
                    face.LoadGlyph(glyphindex, SharpFont.LoadFlags.Default, SharpFont.LoadTarget.Normal);
                    break;
                case Choice.Mono:
                    // Mono loads with Render, so the slot already holds a monochrome bitmap after
                    // loading.
                    face.LoadGlyph(glyphindex, SharpFont.LoadFlags.Render, SharpFont.LoadTarget.Mono);
                    break;
            }
        }
        catch (SharpFont.FreeTypeException)
        {
            return null;
        }
        glyph = face.Glyph;
        // Zero-width glyphs such as blank ones are reported as null, like load failures.
        if ((float)glyph.Metrics.Width==0f) return null;
        return glyph;
    }
    public static SharpFont.GlyphSlot getGlyphSlot(string glyphname, SharpFont.Face face)
    {
        string name;
        name = glyphname;
        // Glyph names may arrive with a leading slash, which FreeType's name table does not
        // contain.
        if (PdfValueParser.StartsWith(name, "/"))
        {
            name = name.Substring(1);
        }
        uint index;
        index = face.GetNameIndex(name);
        // GetNameIndex gives 0 when the name is unknown.
        if (index==0)
        {
            return null;
        }
        return GlyphLoader.getGlyphSlot(index, face);
    }
    public static SharpFont.GlyphSlot getGlyphSlot(char ch, SharpFont.Face face, string fontName = null)
    {
        uint charCode;
        charCode = System.Convert.ToUInt32(ch);
        uint glyphIndex;
        glyphIndex = face.GetCharIndex(charCode);
        // The charmap lookup must succeed even when an override exists; the override only replaces
        // a nonzero index.
        if (glyphIndex==0) return null;
        if (fontName!=null)
        {
            System.Collections.Generic.Dictionary<int,uint> overrides;
            if (FontCharMapOverrides.CharMapOverrides.TryGetValue(fontName, out overrides))
            {
                uint overrideIndex;
                if (overrides.TryGetValue((int) ch, out overrideIndex))
                {
                    glyphIndex = overrideIndex;
                }
            }
        }
        return GlyphLoader.getGlyphSlot(glyphIndex, face);
    }
    /// <summary>
    /// Returns the glyph index of the ix-th entry (1-based) in charmap iteration order, or 0 if ix
    /// is 0 or past the end. For example, with ix=3, one GetNextChar call reaches count 2 and a
    /// second reaches count 3 and returns.
    /// </summary>
    public static uint findIndex(uint ix, SharpFont.Face face)
    {
        uint glyphIndex, charCode, count;
        charCode = face.GetFirstChar(out glyphIndex);
        if (ix==1) return glyphIndex;
        count = 1;
        int glyphCount;
        glyphCount = face.GlyphCount;
        while (count<=glyphCount)
        {
            charCode = face.GetNextChar(charCode, out glyphIndex);
            count++;
            if (count==ix) return glyphIndex;
        }
        return 0;
    }
    /// <summary>
    /// Returns null for glyphs of zero height and for text mode 3. Mode 1 draws only a stroked
    /// outline in color2. Mode 2 draws a fill in color with an outline in color2. Any other mode
    /// draws a plain fill, squeezed horizontally to fit width when width is set.
    /// </summary>
    public static GlyphBitmap makeDotNetGlyph(SharpFont.Library library, SharpFont.GlyphSlot glyphSlot, System.Drawing.Color color, System.Drawing.Color color2, int textMode, double outlineWidth, double width)
    {
        if (glyphSlot.Metrics.Height==(SharpFont.Fixed26Dot6)0 || textMode==3)
        {
            return null;
        }
        SharpFont.Glyph glyph;
        glyph = glyphSlot.GetGlyph();
        System.Drawing.Bitmap bitmap;
        switch (textMode)
        {
            case 1:
                SharpFont.Stroker stroker;
                stroker = new SharpFont.Stroker(library);
                // The radius of 64 in 26.6 units is one pixel, with round caps and joins.
                stroker.Set(64, SharpFont.StrokerLineCap.Round, SharpFont.StrokerLineJoin.Round, new SharpFont.Fixed16Dot16(0));
                glyph.Stroke2(stroker, true);
                glyph.ToBitmap(SharpFont.RenderMode.Normal, default(SharpFont.FTVector26Dot6), true);
                bitmap = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color2);
                break;
            case 2:
                SharpFont.Stroker outlineStroker;
                outlineStroker = new SharpFont.Stroker(library);
                try
                {
                    // Only outline glyphs can be stroked; any other format jumps to the catch and
                    // falls back to a plain fill.
                    if (glyph.Format!=SharpFont.GlyphFormat.Outline) throw new System.Exception();
                    outlineStroker.Set(64, SharpFont.StrokerLineCap.Round, SharpFont.StrokerLineJoin.Round, new SharpFont.Fixed16Dot16(0));
                    if (color.ToArgb()==color2.ToArgb())
                    {
                        // When both colors match, one bitmap of the fill grown outward by the
                        // border is enough.
                        glyph = glyph.StrokeBorder(outlineStroker, false, true);
                        glyph.ToBitmap(SharpFont.RenderMode.Normal, default(SharpFont.FTVector26Dot6), true);
                        bitmap = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color);
                    }
                    else
                    {
                        System.Drawing.Bitmap outlineBitmap, combined;
                        float offsetX, offsetY;
                        glyph.ToBitmap(SharpFont.RenderMode.Normal, default(SharpFont.FTVector26Dot6), true);
                        bitmap = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color);
                        glyph.Dispose();
                        glyph = glyphSlot.GetGlyph();
                        glyph.Stroke2(outlineStroker, true);
                        glyph.ToBitmap(SharpFont.RenderMode.Normal, default(SharpFont.FTVector26Dot6), true);
                        outlineBitmap = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color2);
                        combined = new System.Drawing.Bitmap(outlineBitmap.Width, outlineBitmap.Height);
                        // Centers the smaller fill in the larger outline bitmap. For an outline of
                        // 22x30 and a fill of 20x28, the offset is (1,1). The outline is drawn
                        // after the fill so it lies on top.
                        offsetX = (outlineBitmap.Width-bitmap.Width)/2f;
                        offsetY = (outlineBitmap.Height-bitmap.Height)/2f;
                        using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(combined))
                        {
                            graphics.DrawImage(bitmap, offsetX, offsetY, (float)bitmap.Width, (float)bitmap.Height);
                            graphics.DrawImage(outlineBitmap, 0, 0, outlineBitmap.Width, outlineBitmap.Height);
                        }
                        bitmap = combined;
                    }
                }
                catch (System.Exception)
                {
                    glyph.ToBitmap(SharpFont.RenderMode.Normal, default(SharpFont.FTVector26Dot6), true);
                    bitmap = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color);
                }
                outlineStroker.Dispose();
                break;
            default:
                glyph.ToBitmap(SharpFont.RenderMode.Normal, default(SharpFont.FTVector26Dot6), true);
                bitmap = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color);
                // Compresses only when the rendered glyph is wider than the target.
                if (width!=0d && width<bitmap.Width)
                {
                    double scale;
                    SharpFont.FTMatrix matrix;
                    SharpFont.FTVector delta;
                    // For width 15 and a bitmap 20 wide, scale is 0.75, and the x scale in 16.16
                    // becomes 49152. The height stays 1.0.
                    scale = width/bitmap.Width;
                    matrix = new SharpFont.FTMatrix((int)(scale*65536d), 0, 0, 65536);
                    delta = new SharpFont.FTVector(new SharpFont.Fixed16Dot16(0), new SharpFont.Fixed16Dot16(0));
                    // A new glyph copy is taken from the slot, and the transform is applied to it
                    // before rendering again.
                    glyph = glyphSlot.GetGlyph();
                    glyph.Transform(matrix, delta);
                    glyph.ToBitmap(SharpFont.RenderMode.Normal, default(SharpFont.FTVector26Dot6), true);
                    bitmap = glyph.ToBitmapGlyph().Bitmap.ToGdipBitmap(color);
                }
                break;
        }
        glyph.Dispose();
        return new GlyphBitmap(bitmap, (double)glyphSlot.Metrics.HorizontalBearingX, (double)glyphSlot.Metrics.HorizontalBearingY);
    }
}
