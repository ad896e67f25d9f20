/*
 * Loads FreeType glyphs by index, name or character and renders a loaded glyph to a GDI+ bitmap
 * with its bearings. The name and character overloads resolve an index and pass it to the index
 * overload. That overload loads into the face's one glyph slot using the shared smoothing mode, so
 * each load replaces what the slot held before. makeDotNetGlyph then renders that slot as a fill,
 * a stroke or both.
 */
using System;
using System.Drawing;
using SharpFont;

namespace PDFCore.Font
{
	internal class FTWrapper
	{
		/// <summary>
		/// Static, so one setting applies to every face loaded through getGlyphSlot.
		/// </summary>
		internal static FontSmoothingMode FontSmoothingMode;

		public static GlyphSlot getGlyphSlot(uint glyphindex, Face face)
		{
			uint glyphIndex = glyphindex;
			try
			{
				switch (FontSmoothingMode)
				{
					case FontSmoothingMode.Default:
						face.LoadGlyph(glyphIndex, LoadFlags.Default, LoadTarget.Light);
						break;
					case FontSmoothingMode.Stronger:
						face.LoadGlyph(glyphIndex, LoadFlags.Default, LoadTarget.Normal);
						break;
					case FontSmoothingMode.Mono:
						face.LoadGlyph(glyphIndex, LoadFlags.Render, LoadTarget.Mono);
						break;
				}
			}
			catch (FreeTypeException)
			{
				return null;
			}
			GlyphSlot g = face.Glyph;
			// A FreeType error and a zero-width glyph both return null.
			if ((float)g.Metrics.Width == 0f)
			{
				return null;
			}
			return g;
		}

		public static GlyphSlot getGlyphSlot(string glyphname, Face face)
		{
			string n = glyphname;

			if (PDFCore.Utils.PDFUtils.StartsWith(n, "/"))
			{
				n = n.Substring(1);
			}
			// Index 0 means the name was not found.
			uint i = face.GetNameIndex(n);
			if (i == 0)
			{
				return null;
			}
			return getGlyphSlot(i, face);
		}

		public static GlyphSlot getGlyphSlot(char ch, Face face)
		{
			uint glyphIndex = 0;
			uint ui = Convert.ToUInt32(ch);
			glyphIndex = face.GetCharIndex(ui);
			if (glyphIndex == 0)
			{
				return null;
			}
			return getGlyphSlot(glyphIndex, face);
		}

		/// <summary>
		/// Returns the glyph index of the ix-th character-map entry, counting from 1: ix = 3 takes
		/// GetFirstChar, then two GetNextChar steps. Returns 0 if ix is 0 or if the walk ends
		/// before reaching ix.
		/// </summary>
		public static uint findIndex(uint ix, Face face)
		{
			uint glyphIndex = 0;
			uint charcode = 0;
			charcode = face.GetFirstChar(out glyphIndex);
			if (ix == 1)
			{
				return glyphIndex;
			}
			uint cc = 1;
			int gc = face.GlyphCount;
			while (cc <= gc)
			{
				charcode = face.GetNextChar(charcode, out glyphIndex);
				cc++;
				if (cc == ix)
				{
					return glyphIndex;
				}
			}
			return 0;
		}


		public static FreeTypeGlyph makeDotNetGlyph(Library library, GlyphSlot glyphSlot, Color color, Color color2, int textMode)
		{
			if (glyphSlot.Metrics.Height == (Fixed26Dot6)0 || textMode == 3)
			{
				return null;
			}
			Glyph g = glyphSlot.GetGlyph();

			Bitmap gb;
			switch (textMode)
			{
				case 1: //stroke
					Stroker s = new Stroker(library);
					// Radius 64 in 26.6 fixed point is one pixel.
					s.Set(64, StrokerLineCap.Round, StrokerLineJoin.Round, new Fixed16Dot16(0));
					g.Stroke2(s, true);

					g.ToBitmap(RenderMode.Normal, default(FTVector26Dot6), true);
					gb = (Bitmap)g.ToBitmapGlyph().Bitmap.ToGdipBitmap(color2);
					break;
				case 2: //fill, then stroke
					Stroker s2 = new Stroker(library);

					try
					{
						// Only outlines can be stroked; other formats fall to the catch, which
						// renders a plain fill.
						if (g.Format != GlyphFormat.Outline)
						{
							throw new Exception();
						}
						g.ToBitmap(RenderMode.Normal, default(FTVector26Dot6), true);
						gb = (Bitmap)g.ToBitmapGlyph().Bitmap.ToGdipBitmap(color);
						g.Dispose();
						g = glyphSlot.GetGlyph();
						s2.Set(64, StrokerLineCap.Round, StrokerLineJoin.Round, new Fixed16Dot16(0));
						g.Stroke2(s2, true);
						g.ToBitmap(RenderMode.Normal, default(FTVector26Dot6), true);
						Bitmap bg = (Bitmap)g.ToBitmapGlyph().Bitmap.ToGdipBitmap(color2);
						Bitmap img = new Bitmap(bg.Width, bg.Height);
						using (Graphics canvas = Graphics.FromImage(img))
						{
							// The canvas has the stroked bitmap's size; the fill goes one pixel
							// in, matching the stroke radius, and the stroke is painted on top.
							canvas.DrawImage(gb, 1, 1, gb.Width, gb.Height);
							canvas.DrawImage(bg, 0, 0, bg.Width, bg.Height);
						}
						gb.Dispose();
						bg.Dispose();
						gb = img;
					}
					catch (Exception)
					{
						g.ToBitmap(RenderMode.Normal, default(FTVector26Dot6), true);
						gb = (Bitmap)g.ToBitmapGlyph().Bitmap.ToGdipBitmap(color);
					}
					s2.Dispose();
					break;

				default: //fill only
					g.ToBitmap(RenderMode.Normal, default(FTVector26Dot6), true);
					gb = (Bitmap)g.ToBitmapGlyph().Bitmap.ToGdipBitmap(color);
					break;
			}

			g.Dispose();

			return new FreeTypeGlyph(gb, (double)glyphSlot.Metrics.HorizontalBearingX, (double)glyphSlot.Metrics.HorizontalBearingY);
		}
	}
}
