/*
 * Groups page elements into text lines, wraps their text in optional HTML font or span markup,
 * works out line bounding boxes and reads plain text back out of the lines. LayoutLines walks agrv
 * in order. It drops empty or clipped elements and gives each image element (bele) its own cell
 * with a generated name. It joins consecutive text elements into one RenderingCell when afzp,
 * agwa, agsl and the gap test agree, and otherwise closes the open line and starts a new one
 * through CreateLine. The finished list is cached in agsh until ResetLines, agrv is cleared and
 * set to null after the pass, and unless told otherwise the cells are re-sorted by vertical
 * position. Text readers such as BuildText follow each cell's Index through GetLineAt and pass
 * every piece through NormalizeString.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

internal partial class HtmlPageConverter : IDisposable
{
	/// <summary>
	/// Decides whether two elements belong on separate lines, and returns true when either is null.
	/// A non-empty agsl decides alone: the result is true only if some value lies strictly between
	/// a's begp and b's bego. For example, with a.begp = 100 and b.bego = 120, an entry of 110
	/// splits the pair and an entry of 130 does not. Without agsl entries and with agsp null, the
	/// result is false.
	/// </summary>
	private bool ShouldBreak(PageElement a, PageElement b)
	{
		if (a == null || b == null)
		{
			return true;
		}
		TextBounds bounds = this.GetBounds(a, false);
		TextBounds bounds2 = this.GetBounds(b, false);
		bool flag = false;
		// When agsl has any entries, agsp is never consulted, even if no entry separates the two
		// elements.
		bool flag2 = this.agsl.Count > 0;
		if (flag2)
		{
			foreach (double current in this.agsl)
			{
				flag = (bounds.begp < current && current < bounds2.bego);
				bool flag3 = flag;
				if (flag3)
				{
					return true;
				}
			}
			return flag;
		}
		bool flag5 = this.agsp == null;
		if (flag5)
		{
			return false;
		}
		foreach (TextBounds current2 in this.agsp)
		{
			// First test: both a and b score above 99 against current2 through aexm on their
			// begr/begq values. current2 must also start right of a's bego and end before b's
			// bego.
			flag = (ImageKinds.aexm(bounds.begr, bounds.begq, current2.begr, current2.begq, false) > 99 && ImageKinds.aexm(bounds2.begr, bounds2.begq, current2.begr, current2.begq, false) > 99 && bounds.bego < current2.bego && current2.begp < bounds2.bego);
			bool flag6 = !flag;
			if (flag6)
			{
				// Fallback tests: a overlaps current2 (affg, with aexq above 90) and current2
				// starts more than 3% of a's begs past a's bego, or b overlaps it and current2
				// ends more than 3% of b's begs before b's begp. The first agsp entry that passes
				// stops the loop.
				flag = (bounds.affg(current2) && ImageKinds.aexq(bounds, current2) > 90.0);
				bool flag7 = flag;
				if (flag7)
				{
					flag = (current2.bego > bounds.bego + bounds.begs * 0.029999999329447746);
				}
				bool flag8 = !flag;
				if (flag8)
				{
					flag = (bounds2.affg(current2) && ImageKinds.aexq(bounds2, current2) > 90.0);
					bool flag9 = flag;
					if (flag9)
					{
						flag = (current2.begp < bounds2.begp - bounds2.begs * 0.029999999329447746);
					}
				}
			}
			bool flag10 = flag;
			if (flag10)
			{
				break;
			}
		}
		return flag;
	}

	public string GetFontFamily(RenderingCell a)
	{
		return this.agyj(a.Line.belj);
	}

	public int GetFontSize(RenderingCell a)
	{
		return this.agxo(a.Line);
	}

	public FontStyle GetFontStyle(RenderingCell a)
	{
		return this.agxp(a.Line);
	}

	/// <summary>
	/// Vertical lines always report zero spacing, and only horizontal ones return afyc.
	/// </summary>
	public float GetCharSpacing(RenderingCell a)
	{
		bool flag = a.Line.afxc == TextDirection.Horizontal;
		float result;
		if (flag)
		{
			result = a.Line.afyc;
		}
		else
		{
			result = 0f;
		}
		return result;
	}

	/// <summary>
	/// Starts a new line cell from one element. With EmitMarkup set, the opening tag text is put in
	/// front of bekv and the same number of double.MinValue entries go in front of afyf, so the
	/// widths list stays index-aligned with the characters. Cell comes from page-space bounds and
	/// Source from raw bounds.
	/// </summary>
	private RenderingCell CreateLine(PageElement a)
	{
		double num = 0.0;
		double num2 = 0.0;
		RenderOptions2 belk = a.belk;
		PageElement element = a;
		RenderOptions2 bell = a.bell;
		this.agxl(belk, element, bell, out num, out num2);
		bool flag = this.EmitMarkup;
		if (flag)
		{
			string str = "";
			bool flag2 = this.UseSpanStyle;
			if (flag2)
			{
				// Italic opens before bold here, while the closing code in LayoutLines emits </B>
				// before </I>, so the tags nest properly.
				str = string.Concat(new string[]
				{
					"<SPAN style=\"",
					this.agxm(a),
					this.agyc(a),
					this.agyk(a.belj),
					"\">"
				});
				bool beml = a.belj.beml;
				if (beml)
				{
					str += "<I>";
				}
				bool bemk = a.belj.bemk;
				if (bemk)
				{
					str += "<B>";
				}
			}
			else
			{
				str = string.Concat(new string[]
				{
					"<font face=\"",
					this.agyj(a.belj),
					"\" color=\"",
					this.agxq(a),
					"\" size=\"",
					this.agxn(a),
					"pt\">"
				});
				bool beml2 = a.belj.beml;
				if (beml2)
				{
					str += "<i>";
				}
				bool bemk2 = a.belj.bemk;
				if (bemk2)
				{
					str += "<b>";
				}
			}
			// One width placeholder per tag character, inserted at index 0, keeps the afyf[i] to
			// bekv[i] pairing that ComputeBounds and ExtractText depend on.
			for (int i = 0; i < str.Length; i++)
			{
				a.afyf.Insert(0, -1.7976931348623157E+308);
			}
			a.bekv.Insert(0, str);
		}
		TextBounds bounds = this.GetBounds(a, false);
		TextBounds sourceBounds = this.GetBounds(a, true);
		return new RenderingCell(a, bounds, sourceBounds);
	}

	/// <summary>
	/// Chooses one of three bound sources. belf elements use the union of the rectangles from agyh
	/// and return null when there are none. bele elements use the agxt box. All others get
	/// ComputeBounds over the whole element, with c and d set to -1.
	/// </summary>
	private TextBounds GetBounds(PageElement a, bool b)
	{
		bool belf = a.belf;
		if (belf)
		{
			Graphics graphics = null;
			RectangleF[] array = this.agyh(ref a, ref graphics, true, null);
			bool flag = array.Length == 0;
			if (flag)
			{
				return null;
			}
			return ImageKinds.afby(array);
		}
		else
		{
			bool bele = a.bele;
			if (bele)
			{
				double[] array2 = new double[4];
				this.agxt(a.bell, out array2[0], out array2[1], out array2[2], out array2[3], false);
				return new TextBounds(array2);
			}
			return this.ComputeBounds(a, b, -1, -1);
		}
	}

	/// <summary>
	/// With c &gt; -1, gives the bounds of the glyph range [c, c+d). The start is bell advanced by
	/// the first c widths, each plus bekx, and the end is that start advanced by the next d widths.
	/// For example, c = 2 and d = 3 measure glyphs 2 to 4. With c = -1, bell and belk are used
	/// directly.
	/// </summary>
	private TextBounds ComputeBounds(PageElement a, bool b, int c, int d)
	{
		TextBounds result = default(TextBounds);
		RenderOptions2 start = null;
		bool flag = c > -1;
		if (flag)
		{
			start = a.bell.afru();
			for (int i = 0; i < c; i++)
			{
				double num = Math.Abs(a.afyf[i]) + a.bekx;
				bool flag2 = num != -1.7976931348623157E+308;
				if (flag2)
				{
					start = start.afrw(num);
				}
			}
		}
		else
		{
			start = a.bell;
		}
		RenderOptions2 end = null;
		bool flag3 = c > -1;
		if (flag3)
		{
			end = start.afru();
			for (int j = c; j < c + d; j++)
			{
				double num2 = a.afyf[j] + a.bekx;
				bool flag4 = num2 != -1.7976931348623157E+308;
				if (flag4)
				{
					end = end.afrw(num2);
				}
			}
		}
		else
		{
			end = a.belk;
		}
		bool flag5 = a.afxc == TextDirection.Horizontal;
		if (flag5)
		{
			// For horizontal text, the end's vertical coordinate is taken from belk, so a glyph
			// range keeps the element's vertical position.
			end.bekf = a.belk.bekf;
		}
		bool flag6 = b;
		if (flag6)
		{
			// The raw path (b true) takes min/max of the two points, so start and end order does
			// not matter. It returns before any scaling.
			result = new TextBounds(Math.Min(start.beke, end.beke), Math.Max(start.bekf, end.bekf), Math.Max(start.beke, end.beke), Math.Min(start.bekf, end.bekf));
			bool flag7 = a.afxc != TextDirection.Horizontal && c == -1;
			if (flag7)
			{
				result.begr += a.agaz();
			}
			return result;
		}
		else
		{
			// The page path shifts by agps/agpt and flips the vertical axis against benu. For
			// example, with benu = 800 and agpt = 0, y values 100 and 112 become 700 and 688.
			// Vertical text then moves one edge by agaz, and which edge depends on bela and bekz.
			result = new TextBounds(Math.Min(start.beke, end.beke) - this.agps, benu - (Math.Max(start.bekf, end.bekf) - this.agpt), Math.Max(start.beke, end.beke) - this.agps, benu - (Math.Min(start.bekf, end.bekf) - this.agpt));
			bool flag8 = a.afxc != TextDirection.Horizontal;
			if (flag8)
			{
				double num3 = a.agaz();
				bool bela = a.bela;
				if (bela)
				{
					result.bego -= num3;
				}
				else
				{
					bool bekz = a.bekz;
					if (bekz)
					{
						result.begp += num3;
					}
					else
					{
						bool flag9 = a.afxc != TextDirection.Horizontal;
						if (flag9)
						{
							result.begr -= num3;
						}
					}
				}
			}
		}
		// Only the page-space path reaches this point: horizontal fields are scaled by ScaleX and
		// vertical fields by agrk.
		bool applyScale = this.ApplyScale;
		if (applyScale)
		{
			result.begp *= this.ScaleX;
			result.bego *= this.ScaleX;
			result.begq *= this.agrk;
			result.begr *= this.agrk;
		}
		return result;
	}

	public ArrayList GetLines(bool a)
	{
		return this.EnsureLines(a, true);
	}

	/// <summary>
	/// Builds lines lazily: agvg and then EnsureLayout run only while agsh is null. After that the
	/// cached list is returned whatever a and b are, until ResetLines nulls it.
	/// </summary>
	public ArrayList EnsureLines(bool a, bool b)
	{
		bool flag = this.agsh == null;
		if (flag)
		{
			this.agvg(a, true, b);
			this.EnsureLayout(a);
		}
		return this.agsh;
	}

	public void ResetLines()
	{
		bool flag = this.agsh != null;
		if (flag)
		{
			this.agsh.Clear();
		}
		this.agsh = null;
	}

	protected void EnsureLayout(bool a)
	{
		this.LayoutLines(a, false);
	}

	/// <summary>
	/// Lines are built only once: an existing agsh makes the call return at once. The pass reads
	/// agrv, which it clears and sets to null at the end.
	/// </summary>
	protected void LayoutLines(bool a, bool b)
	{
		bool flag = this.agsh != null;
		if (!flag)
		{
			bool noClip = this.agva();
			RenderingCell line = null;
			PageElement previous = null;
			bool skippedBlank = false;
			this.agsh = new ArrayList();
			int num = 0;
			for (int index = 0; index < this.agrv.Count; index++)
			{
				// Reports progress every 200 elements on a scale from 40 to 60. For example, index
				// 200 of 1000 reports 40 + 0.2 × 100 × 0.2 = 44.
				bool flag2 = index % 200 == 0;
				if (flag2)
				{
					this.agyn(40.0 + (float)index / (float)this.agrv.Count * 100f * 0.2);
				}
				// The object returned by afzh is what gets changed and stored, not the list entry
				// itself.
				PageElement element = this.agrv[index].afzh();
				bool bele = element.bele;
				if (!bele)
				{
					// Text elements with beku of 0 that are not belm are dropped before any other
					// test.
					bool empty = element.beku == 0 && !element.belm;
					if (empty)
					{
						continue;
					}
					else
					{
						// With whole-element clipping, only the start point bell is tested against
						// [agpo, ClipRight] × [ClipTop, agpr], so an element that starts inside
						// and runs past the edge is kept.
						bool flag3 = this.ClipToRegion && !noClip && !this.AllowPartialClip;
						if (flag3)
						{
							bool flag4 = element.bell.beke >= this.agpo && element.bell.beke <= this.ClipRight && element.bell.bekf >= this.ClipTop && element.bell.bekf <= this.agpr;
							bool flag5 = !flag4;
							if (flag5)
							{
								continue;
							}
						}
					}
					element.bekt = ImageKinds.afal(element.bekt);
					// For bema fonts without an /Encoding entry, every character is mapped through
					// agka.
					bool bema = element.belj.bema;
					if (bema)
					{
						bool flag6 = element.belj.bedk["/Encoding"] == null;
						if (flag6)
						{
							StringBuilder stringBuilder = new StringBuilder();
							string bekt = element.bekt;
							for (int i = 0; i < bekt.Length; i++)
							{
								char c = bekt[i];
								stringBuilder.Append(element.belj.agka(c));
							}
							element.bekt = stringBuilder.ToString();
						}
					}
					// With partial clipping, ExtractVisibleText (b = true) cuts the element down
					// to its visible glyphs and moves bell to the first one. Elements with nothing
					// visible are skipped.
					bool flag7 = this.ClipToRegion && !noClip && this.AllowPartialClip;
					if (flag7)
					{
						int num3;
						bool visible;
						this.ExtractVisibleText(ref element, true, out num3, out visible);
						bool flag8 = visible;
						if (!flag8)
						{
							continue;
						}
					}
				}
				else
				{
					bool belf = element.belf;
					if (belf)
					{
						continue;
					}
				}
				bool bele2 = element.bele;
				if (bele2)
				{
					// An image first closes any open text line and adds it to agsh. Setting
					// previous to null makes the next text element start a fresh line.
					bool flag9 = this.ExcludeHidden;
					if (flag9)
					{
						continue;
					}
					bool flag10 = previous != null;
					if (flag10)
					{
						bool flag11 = this.EmitMarkup;
						if (flag11)
						{
							string text = "";
							bool bemk = previous.belj.bemk;
							if (bemk)
							{
								text += "</B>";
							}
							bool beml = previous.belj.beml;
							if (beml)
							{
								text += "</I>";
							}
							bool flag12 = this.UseSpanStyle;
							if (flag12)
							{
								text += "</SPAN>";
							}
							else
							{
								text += "</font>";
							}
							for (int i = 0; i < text.Length; i++)
							{
								line.Line.afyf.Add(-1.7976931348623157E+308);
							}
							line.Line.afyw(text);
						}
						this.agsh.Add(line);
					}
					num++;
					// Array entries 1 and 2 give the horizontal origin and extent, and entries 0
					// and 3 the vertical ones. Cell gets aewq-rounded values from agxt(false), and
					// Source gets unrounded values from agxt(true).
					double[] array = new double[4];
					this.agxt(element.bell, out array[0], out array[1], out array[2], out array[3], false);
					TextBounds bounds = new TextBounds();
					bounds.begr = ImageKinds.aewq(array[0]);
					bounds.begp = ImageKinds.aewq(array[1] + array[2]);
					bounds.bego = ImageKinds.aewq(array[1]);
					bounds.begq = ImageKinds.aewq(array[0] + array[3]);
					// The image text becomes a generated name: beaw, then ".page" with the page
					// index, ".image" with the per-page counter (1 for the first image, since num
					// is incremented first), and the name of the agrd type.
					element.bekt = string.Concat(new string[]
					{
						this.SourceDocument.beaw,
						".page",
						this.PageIndex.ToString(),
						".image",
						num.ToString(),
						".",
						Enum.GetName(typeof(ImageKinds.ImageType), this.agrd)
					});
					TextBounds bounds2 = new TextBounds();
					this.agxt(element.bell, out array[0], out array[1], out array[2], out array[3], true);
					bounds2.begr = array[0];
					bounds2.begp = array[1] + array[2];
					bounds2.bego = array[1];
					bounds2.begq = array[0] + array[3];
					this.agsh.Add(new RenderingCell(element, bounds, bounds2));
					previous = null;
				}
				else
				{
					// No open line: blank non-belm elements are skipped and afzp(null) is recorded
					// in skippedBlank. Otherwise the element opens a new line.
					bool flag13 = previous == null;
					if (flag13)
					{
						bool flag14 = element.beku == 0 || ImageKinds.aezn(element.bekt);
						if (flag14)
						{
							bool flag15 = !element.belm;
							if (flag15)
							{
								skippedBlank = element.afzp(previous);
								continue;
							}
						}
						line = this.CreateLine(element);
					}
					else
					{
						bool flag16 = element.beku == 0 || ImageKinds.aezn(element.bekt);
						if (flag16)
						{
							bool flag17 = !element.belm;
							if (flag17)
							{
								skippedBlank = element.afzp(previous);
								continue;
							}
						}
						// The gap is the distance from the previous element's end (belk) to this
						// element's start, adjusted by agai and agar.
						double num5 = element.bell.afrl(previous.belk);
						double num6 = element.agai() + previous.agar();
						num5 += num6;
						bool flag18 = element.afzp(previous);
						// Blank non-belm elements that afzp links to the previous one are skipped
						// without ending the line.
						bool flag19 = !element.belm && ImageKinds.aezn(element.bekt);
						if (flag19)
						{
							bool flag20 = flag18;
							if (flag20)
							{
								continue;
							}
						}
						bool flag21 = true;
						bool flag22 = false;
						bool flag23 = flag18;
						if (flag23)
						{
							// agwa gives the base decision. When agsl has entries, the merge is
							// forced (flag22) unless an agsl value lies strictly between the
							// previous element's begp and this element's bego, which blocks it.
							flag21 = this.agwa(previous, element);
							bool flag24 = flag21 && this.agsl.Count > 0;
							if (flag24)
							{
								flag22 = true;
								TextBounds bounds3 = this.GetBounds(previous, false);
								TextBounds bounds4 = this.GetBounds(element, false);
								foreach (double current in this.agsl)
								{
									bool flag25 = bounds3.begp < current && bounds4.bego > current;
									bool flag26 = flag25;
									if (flag26)
									{
										flag21 = false;
										flag22 = false;
										break;
									}
								}
							}
						}
						// Merges when afzp holds, neither element is belm, and the merge is either
						// forced or the gap is positive and no more than agao × MaxGapRatio. For
						// example, agao 10 with a ratio of 1.5 merges gaps up to 15.
						bool flag29 = flag18 && !element.belm && !previous.belm && (flag22 || (flag21 && num5 > double.Epsilon && num5 <= previous.agao() * this.MaxGapRatio));
						if (flag29)
						{
							bool flag30 = num5 >= 0.0;
							if (flag30)
							{
								double num7 = previous.agao() * this.SpaceRatio;
								previous.belk.afru();
								bool flag31 = false;
								// The space count is gap / (agao × SpaceRatio), rounded to one
								// decimal and then truncated to int. For example, a gap of 7 with
								// a unit of 3 gives 2.3, which becomes 2 spaces. Each space adds
								// agcf as its width.
								int num8 = (int)Math.Round(num5 / num7, 1, MidpointRounding.AwayFromZero);
								bool flag32 = num8 == 0 && num5 - num7 > num5 / 10.0;
								if (flag32)
								{
									flag31 = true;
								}
								bool flag33 = !flag31;
								if (flag33)
								{
									for (int i = 0; i < num8; i++)
									{
										line.Line.afyf.Add(previous.belh.agcf);
										line.Line.afyw(" ");
									}
								}
								else
								{
									bool flag34 = flag31 & skippedBlank;
									if (flag34)
									{
										line.Line.afyf.Add(previous.belh.agcf);
										line.Line.afyw(" ");
									}
								}
							}
							else
							{
								// On overlap (a negative gap), leading spaces are stripped from
								// the element, removing the character and its width together,
								// while its advanced start still falls before the previous end.
								bool flag35 = num5 < 0.0 && element.afyf.Count > 0;
								if (flag35)
								{
									double num9 = Math.Abs(element.afyf[0]) * element.belh.agcb * (previous.belh.agby / 100.0);
									RenderOptions2 position = element.bell.afru();
									while (ImageKinds.aexi(element.bekv, ' ') && position.afrw(num9).afrl(previous.belk) < 0.0)
									{
										element.bekv.Remove(0, 1);
										element.afyf.RemoveAt(0);
										bool flag36 = element.afyf.Count == 0;
										if (flag36)
										{
											break;
										}
										num9 = Math.Abs(element.afyf[0]) * element.belh.agcb * (previous.belh.agby / 100.0);
									}
								}
							}
							// Between merged runs, the previous bold and italic are closed, and
							// the span or font is switched only when agba reports a style change.
							// Italic and bold are then reopened for the new element.
							bool flag37 = this.EmitMarkup;
							if (flag37)
							{
								string text2 = "";
								bool bemk2 = previous.belj.bemk;
								if (bemk2)
								{
									text2 += "</B>";
								}
								bool beml2 = previous.belj.beml;
								if (beml2)
								{
									text2 += "</I>";
								}
								bool flag38 = !element.agba(previous);
								if (flag38)
								{
									bool flag39 = this.UseSpanStyle;
									if (flag39)
									{
										string text3 = text2;
										text2 = string.Concat(new string[]
										{
											text3,
											"</SPAN><SPAN style=\"",
											this.agxm(element),
											this.agyc(element),
											this.agyk(element.belj),
											"\">"
										});
										bool beml3 = element.belj.beml;
										if (beml3)
										{
											text2 += "<I>";
										}
										bool bemk3 = element.belj.bemk;
										if (bemk3)
										{
											text2 += "<B>";
										}
									}
									else
									{
										text2 = string.Concat(new string[]
										{
											text2,
											"</font><font face=\"",
											this.agyj(element.belj),
											"\" color=\"",
											this.agxq(element),
											"\" size=\"",
											this.agxn(element),
											"\">"
										});
										bool beml4 = element.belj.beml;
										if (beml4)
										{
											text2 += "<i>";
										}
										bool bemk4 = element.belj.bemk;
										if (bemk4)
										{
											text2 += "<b>";
										}
									}
								}
								bool beml5 = element.belj.beml;
								if (beml5)
								{
									text2 += "<I>";
								}
								bool bemk5 = element.belj.bemk;
								if (bemk5)
								{
									text2 += "<B>";
								}
								line.Line.afyw(text2);
								for (int i = 0; i < text2.Length; i++)
								{
									line.Line.afyf.Add(-1.7976931348623157E+308);
								}
							}
							// The element's characters and widths are appended together so the two
							// lists stay the same length.
							line.Line.afyw(element.bekt);
							line.Line.afyf.AddRange(element.afyf.ToArray());
							bool beln = element.beln;
							if (beln)
							{
								line.Line.belk = element.belk.afru();
							}
							// Widens both boxes to cover the element. Cell uses shifted, scaled
							// and benu-flipped values, and Source uses raw values. For vertical
							// text, agaz is added to one edge, chosen by bekz.
							double num10 = element.agaz();
							double num11 = (Math.Max(element.bell.beke, element.belk.beke) - this.agps) * this.ScaleX;
							bool flag40 = element.bekz && element.afxc != TextDirection.Horizontal;
							if (flag40)
							{
								num11 += num10;
							}
							bool flag41 = num11 > line.Cell.begp;
							if (flag41)
							{
								line.Cell.begp = num11;
							}
							double num12 = (Math.Min(element.bell.beke, element.belk.beke) - this.agps) * this.ScaleX;
							bool flag42 = num12 < line.Cell.bego;
							if (flag42)
							{
								line.Cell.bego = num12;
							}
							double num13 = (benu - (Math.Min(element.bell.bekf, element.belk.bekf) - this.agpt)) * this.agrk;
							bool flag43 = !element.bekz && element.afxc != TextDirection.Horizontal;
							if (flag43)
							{
								num13 += num10;
							}
							bool flag44 = num13 > line.Cell.begq;
							if (flag44)
							{
								line.Cell.begq = num13;
							}
							double num14 = (benu - (Math.Max(element.bell.bekf, element.belk.bekf) - this.agpt)) * this.agrk;
							bool flag45 = num14 < line.Cell.begr;
							if (flag45)
							{
								line.Cell.begr = num14;
							}
							double num15 = Math.Max(element.bell.beke, element.belk.beke);
							bool flag46 = element.bekz && element.afxc != TextDirection.Horizontal;
							if (flag46)
							{
								num15 += num10;
							}
							bool flag47 = num15 > line.Source.begp;
							if (flag47)
							{
								line.Source.begp = num15;
							}
							double num16 = Math.Min(element.bell.beke, element.belk.beke);
							bool flag48 = num16 < line.Source.bego;
							if (flag48)
							{
								line.Source.bego = num16;
							}
							double num17 = Math.Min(element.bell.bekf, element.belk.bekf);
							bool flag49 = element.bekz && element.afxc != TextDirection.Horizontal;
							if (flag49)
							{
								num17 += num10;
							}
							bool flag50 = num17 < line.Source.begq;
							if (flag50)
							{
								line.Source.begq = num17;
							}
							double num18 = Math.Max(element.bell.bekf, element.belk.bekf);
							bool flag51 = !element.bekz && element.afxc != TextDirection.Horizontal;
							if (flag51)
							{
								num18 += num10;
							}
							bool flag52 = num18 > line.Source.begr;
							if (flag52)
							{
								line.Source.begr = num18;
							}
						}
						else
						{
							// No merge: the open line gets its closing tags and is stored, and the
							// element starts a new one.
							bool flag53 = this.EmitMarkup;
							if (flag53)
							{
								string text4 = "";
								bool bemk6 = previous.belj.bemk;
								if (bemk6)
								{
									text4 += "</B>";
								}
								bool beml6 = previous.belj.beml;
								if (beml6)
								{
									text4 += "</I>";
								}
								bool flag54 = this.UseSpanStyle;
								if (flag54)
								{
									text4 += "</SPAN>";
								}
								else
								{
									text4 += "</font>";
								}
								for (int i = 0; i < text4.Length; i++)
								{
									line.Line.afyf.Add(-1.7976931348623157E+308);
								}
								line.Line.afyw(text4);
							}
							this.agsh.Add(line);
							line = this.CreateLine(element);
						}
					}
					// previous and skippedBlank change only after a text element has been kept.
					previous = element;
					skippedBlank = false;
				}
			}
			// The last open line has no later element to close it, so it gets its closing tags and
			// is stored here.
			bool flag55 = previous != null;
			if (flag55)
			{
				bool flag56 = this.EmitMarkup;
				if (flag56)
				{
					string text5 = "";
					bool bemk7 = previous.belj.bemk;
					if (bemk7)
					{
						text5 += "</B>";
					}
					bool beml7 = previous.belj.beml;
					if (beml7)
					{
						text5 += "</I>";
					}
					bool flag57 = this.UseSpanStyle;
					if (flag57)
					{
						text5 += "</SPAN>";
					}
					else
					{
						text5 += "</font>";
					}
					line.Line.afyw(text5);
					for (int j = 0; j < text5.Length; j++)
					{
						line.Line.afyf.Add(-1.7976931348623157E+308);
					}
				}
				this.agsh.Add(line);
			}
			this.agrv.Clear();
			this.agrv = null;
			// Runs from the end so that RemoveAt does not shift entries not yet visited. Image and
			// belm lines are kept even when their text is blank.
			for (int index = this.agsh.Count - 1; index >= 0; index--)
			{
				RenderingCell cell = (RenderingCell)this.agsh[index];
				bool flag58 = !cell.Line.bele && !cell.Line.belm;
				if (flag58)
				{
					bool flag59 = cell.Line.beku == 0 || ImageKinds.aezn(cell.Line.bekt);
					if (flag59)
					{
						this.agsh.RemoveAt(index);
					}
				}
			}
			// Unless b is set, rebuilds agsh by insertion. Each cell moves past existing cells
			// while aewr, with tolerance agne × 0.01, reports its edge as Less than theirs, or
			// while aewp matches the edges. It is inserted before the first cell where no test
			// passes. Image cells with belg set also compare begr to begr.
			bool flag60 = !b;
			if (flag60)
			{
				ArrayList arrayList = new ArrayList();
				foreach (RenderingCell cell2 in this.agsh)
				{
					cell2.Line.agai();
					int i = 0;
					while (i < arrayList.Count)
					{
						RenderingCell cell3 = (RenderingCell)arrayList[i];
						cell3.Line.agai();
						ComparisonResult comparison = ImageKinds.aewr(cell2.Source.begr, cell3.Source.begq, this.agne * 0.01);
						bool flag61 = comparison == ComparisonResult.Less || ImageKinds.aewp(cell2.Source.begr) == ImageKinds.aewp(cell3.Source.begq);
						if (flag61)
						{
							i++;
						}
						else
						{
							bool flag62 = cell2.Line.bele && cell2.Line.belg != -1 && cell3.Line.bele && cell3.Line.belg != -1;
							bool flag63 = flag62;
							if (flag63)
							{
								comparison = ImageKinds.aewr(cell2.Source.begr, cell3.Source.begr, this.agne * 0.01);
								bool flag64 = comparison == ComparisonResult.Less;
								if (flag64)
								{
									i++;
									continue;
								}
							}
							comparison = ImageKinds.aewr(cell2.Source.begq, cell3.Source.begr, this.agne * 0.01);
							bool flag65 = comparison == ComparisonResult.Less;
							if (flag65)
							{
								i++;
							}
							else
							{
								break;
							}
						}
					}
					arrayList.Insert(i, cell2);
				}
				this.agsh.Clear();
				this.agsh = null;
				this.agsh = arrayList;
			}
		}
	}

	/// <summary>
	/// result is c plus the incoming d, taken before d changes. Without agpa, it succeeds when
	/// GetLineAt(b, c) exists and d is incremented either way. With agpa, the cell comes from
	/// GetLineAt(d, c) and its horizontal span is tested against the column [e[b], e[b+1]).
	/// </summary>
	private int ResolveSplit(int a, int b, int c, ref int d, List<double> e)
	{
		int result = c + d;
		bool flag = this.agpa;
		if (!flag)
		{
			RenderingCell cell = this.GetLineAt(b, c);
			d++;
			bool flag2 = cell != null;
			if (flag2)
			{
				return result;
			}
			return -1;
		}
		bool matched = false;
		RenderingCell current = this.GetLineAt(d, c);
		bool flag3 = current == null;
		if (flag3)
		{
			return -1;
		}
		double num = current.Cell.bego;
		double num2 = current.Cell.begp;
		// Swaps the ends so num ≤ num2 before the overlap tests.
		bool flag4 = num > num2;
		if (flag4)
		{
			ImageKinds.afbb(ref num, ref num2);
		}
		// A b past the last column always matches, and so does a span ending before e[b]. For
		// example, with e = {100, 200} and b = 0, a span from 50 to 90 matches.
		bool flag5 = b > e.Count - 1;
		if (flag5)
		{
			matched = true;
		}
		else
		{
			double num3 = e[b];
			double num4 = (b + 1 > e.Count - 1) ? double.MaxValue : e[b + 1];
			bool flag6 = num2 < num3;
			if (flag6)
			{
				matched = true;
			}
			else
			{
				// Otherwise the cell matches if the aexl overlap with the column reaches agnf, or
				// the overlap plus the part left of e[b] does, or the reversed aexl test does when
				// there is some overlap.
				int num5 = ImageKinds.aexl(num, num2, num3, num4);
				matched = (num5 >= this.agnf);
				bool flag7 = !matched;
				if (flag7)
				{
					int num6 = ImageKinds.aexl(num, num2, 0.0, num3);
					matched = (num5 + num6 >= this.agnf);
				}
				bool flag8 = !matched && num5 > 0;
				if (flag8)
				{
					matched = (ImageKinds.aexl(num3, num4, num, num2) >= this.agnf);
				}
			}
		}
		bool flag9 = matched;
		if (flag9)
		{
			d++;
			return result;
		}
		return -1;
	}

	public string GetTextRange(int a, int b)
	{
		return this.GetTextRangeFiltered(a, b, false);
	}

	public string GetTextRangeFiltered(int a, int b, bool c)
	{
		return this.GetPlainText(this.FindEntryAt(a, b));
	}

	public string GetPlainText(RenderingCell a)
	{
		return this.BuildText(a, true, false);
	}

	/// <summary>
	/// A cell with Index &gt; -1 starts a chain. Each run's text is added, normalized unless belm,
	/// and runs are joined by one space when benq is set (never two spaces in a row) or by
	/// WordSeparator otherwise. Empty runs add nothing. The loop includes the first run with Index
	/// ≤ -1 and then stops, and it also stops if GetLineAt returns null.
	/// </summary>
	public string BuildText(RenderingCell a, bool b, bool c)
	{
		string text2;
		bool flag = a != null && a.Index > -1;
		if (flag)
		{
			StringBuilder stringBuilder = new StringBuilder();
			while (a != null)
			{
				string text = this.GetRunText(a, b);
				bool belm2 = !a.Line.belm;
				if (belm2)
				{
					text = this.NormalizeString(text);
				}
				bool flag2 = !string.IsNullOrEmpty(text);
				if (flag2)
				{
					bool flag3 = stringBuilder.Length > 0;
					if (flag3)
					{
						bool benq = this.benq;
						if (benq)
						{
							bool flag4 = stringBuilder[stringBuilder.Length - 1] != ' ';
							if (flag4)
							{
								stringBuilder.Append(' ');
							}
						}
						else
						{
							stringBuilder.Append(this.WordSeparator);
						}
					}
					stringBuilder.Append(text);
				}
				bool flag5 = a.Index <= -1;
				if (flag5)
				{
					break;
				}
				a = this.GetLineAt(a.Index, 0);
			}
			text2 = stringBuilder.ToString();
		}
		else
		{
			text2 = this.ExtractText(a, b, c);
			text2 = this.NormalizeString(text2);
		}
		return text2;
	}

	/// <summary>
	/// The order is fixed: the optional aeyy step (agpl), then afal every time, then the optional
	/// afay step (agow).
	/// </summary>
	private string NormalizeString(string a)
	{
		bool agpl = this.agpl;
		if (agpl)
		{
			a = ImageKinds.aeyy(a);
		}
		a = ImageKinds.afal(a);
		bool agow = this.agow;
		if (agow)
		{
			a = ImageKinds.afay(a);
		}
		return a;
	}

	public string GetLineTextAt(int a, int b)
	{
		RenderingCell cell = this.FindEntryAt(a, b);
		if (cell != null)
		{
			return this.GetLineString(cell);
		}
		return "";
	}

	/// <summary>
	/// Cell is the page-space box and Source (GetLineBoxBounds) the raw one. Both return null when
	/// GetLineAt(b, c) finds no line, and GetLineWidth returns 0.
	/// </summary>
	private TextBounds GetLineBounds(int a, int b, int c)
	{
		RenderingCell cell = this.GetLineAt(b, c);
		if (cell != null)
		{
			return cell.Cell;
		}
		return null;
	}

	private TextBounds GetLineBoxBounds(int a, int b, int c)
	{
		RenderingCell cell = this.GetLineAt(b, c);
		if (cell != null)
		{
			return cell.Source;
		}
		return null;
	}

	private double GetLineWidth(int a, int b, int c)
	{
		RenderingCell cell = this.GetLineAt(b, c);
		if (cell != null)
		{
			return cell.Cell.begs;
		}
		return 0.0;
	}

	private string GetLineString(RenderingCell a)
	{
		return this.GetRunText(a, true);
	}

	private string GetRunText(RenderingCell a, bool b)
	{
		return this.ExtractText(a, b, false);
	}

	/// <summary>
	/// Returns "" for null. With c set, it reads the clipped text through ExtractRunText with b =
	/// false, which leaves the element unchanged.
	/// </summary>
	private string ExtractText(RenderingCell a, bool b, bool c)
	{
		if (a == null)
		{
			return "";
		}
		string text = "";
		double num = a.Line.agaw();
		bool flag2 = c;
		if (flag2)
		{
			return this.ExtractRunText(ref a.Line, false);
		}
		for (int i = 0; i < a.Line.beku; i++)
		{
			bool flag3 = Math.Abs(a.Line.afyf[i]) != -1.7976931348623157E+308;
			if (flag3)
			{
				// A character is kept when IncludeAllGlyphs is set or its absolute width is above
				// agaw. Otherwise, a literal "<BR />" starting there becomes CRLF and its other
				// five characters are skipped.
				bool flag4 = this.IncludeAllGlyphs || (!this.IncludeAllGlyphs && Math.Abs(a.Line.afyf[i]) > num);
				if (flag4)
				{
					text += a.Line.bekv[i];
					continue;
				}
			}
			bool flag5 = a.Line.bekv[i] == '<' && a.Line.bekv[i + 1] == 'B' && a.Line.bekv[i + 2] == 'R' && a.Line.bekv[i + 3] == ' ' && a.Line.bekv[i + 4] == '/' && a.Line.bekv[i + 5] == '>';
			if (flag5)
			{
				i += 5;
				text += "\r\n";
			}
		}
		bool flag6 = b;
		if (flag6)
		{
			// For belm lines, agbc rewrites the collected text, and only when b is set.
			bool belm = a.Line.belm;
			if (belm)
			{
				text = a.Line.agbc(text);
			}
		}
		return text;
	}

	private string ExtractRunText(ref PageElement a, bool b)
	{
		int num;
		bool flag;
		return this.ExtractVisibleText(ref a, b, out num, out flag);
	}

	/// <summary>
	/// Walks glyphs from bell, advancing by bekx plus |width| each time. Each glyph's box runs from
	/// the old position to the new x and down to the rotated y in num4, and is tested against the
	/// clip rectangle by intersection or containment as agnv selects. Any other mode marks nothing
	/// visible. c gets the index of the first kept glyph and f tells whether anything was kept.
	/// </summary>
	private string ExtractVisibleText(ref PageElement a, bool b, out int c, out bool f)
	{
		double num = a.agaw();
		c = -1;
		f = false;
		RenderOptions2 position = a.bell.afru();
		double num2 = 0.0;
		double num3 = a.bell[2, 0];
		double num4 = a.bell[2, 1];
		ComputeRotatedOffset(benv, a, ref num3, ref num4);
		StringBuilder stringBuilder = new StringBuilder();
		ArrayList arrayList = new ArrayList();
		RectangleF rectangleF = RectangleF.FromLTRB((float)this.agpo, (float)this.ClipTop, (float)this.ClipRight, (float)this.agpr);
		// When agpt is negative and flipped is set, the clip rectangle is mirrored vertically
		// through benu.
		bool flag = this.agpt < 0.0 && this.flipped;
		if (flag)
		{
			rectangleF = RectangleF.FromLTRB((float)this.agpo, (float)(-this.ClipTop - benu), (float)this.ClipRight, (float)(-this.agpr - benu));
		}
		for (int i = 0; i < a.afyf.Count; i++)
		{
			bool flag2 = false;
			double beke = position.beke;
			double bekf = position.bekf;
			position = position.afrw(a.bekx + Math.Abs(a.afyf[i]));
			double beke2 = position.beke;
			RectangleF rectangleF2 = RectangleF.FromLTRB((float)beke, (float)bekf, (float)beke2, (float)num4);
			bool flag3 = this.agnv == RegionMode.Intersect;
			if (flag3)
			{
				flag2 = rectangleF2.IntersectsWith(rectangleF);
			}
			else
			{
				bool flag4 = this.agnv == RegionMode.Contain;
				if (flag4)
				{
					flag2 = rectangleF.Contains(rectangleF2);
				}
			}
			bool flag5 = flag2;
			if (flag5)
			{
				bool flag6 = this.IncludeAllGlyphs || (!this.IncludeAllGlyphs && Math.Abs(a.afyf[i]) > num);
				if (flag6)
				{
					bool flag7 = c == -1;
					if (flag7)
					{
						c = i;
					}
					stringBuilder.Append(a.bekv[i]);
					arrayList.Add(a.afyf[i]);
					f = true;
				}
			}
			else
			{
				// num2 adds up the advances of hidden glyphs only until the first glyph is kept.
				// For example, widths 5, 5, 5 with only the second glyph visible give num2 = 5 and
				// c = 1.
				double num5 = a.bekx + a.afyf[i];
				bool flag8 = arrayList.Count == 0;
				if (flag8)
				{
					num2 += num5;
				}
			}
		}
		// A belm element with no visible glyph is tested as one box from bell to belk.
		bool flag9 = !f && a.belm;
		if (flag9)
		{
			RectangleF rectangleF3 = RectangleF.FromLTRB((float)a.bell.beke, (float)a.bell.bekf, (float)a.belk.beke, (float)a.belk.bekf);
			bool flag10 = this.agnv == RegionMode.Intersect;
			if (flag10)
			{
				f = rectangleF3.IntersectsWith(rectangleF);
			}
			else
			{
				bool flag11 = this.agnv == RegionMode.Contain;
				if (flag11)
				{
					f = rectangleF.Contains(rectangleF3);
				}
			}
		}
		// With b set and something visible, the element is rewritten in place: bell advances by
		// num2 and the text and widths are replaced by the kept glyphs.
		bool flag12 = f && b;
		if (flag12)
		{
			a.bell = a.bell.afrw(num2);
			a.bekt = stringBuilder.ToString();
			a.afyf.Clear();
			foreach (double current in arrayList)
			{
				a.afyf.Add(current);
			}
			arrayList.Clear();
			arrayList = null;
		}
		return stringBuilder.ToString();
	}

	internal string GetLineValueAt(int a, int b, int c)
	{
		RenderingCell cell = this.GetLineAt(b, c);
		return this.GetLineValue(cell);
	}

	/// <summary>
	/// Returns the raw bekt, which may include markup. Returns null for a null cell.
	/// </summary>
	public string GetLineValue(RenderingCell a)
	{
		bool flag = a == null;
		string result;
		if (flag)
		{
			result = null;
		}
		else
		{
			result = a.Line.bekt;
		}
		return result;
	}

	/// <summary>
	/// Returns the largest Cell.begs along the chain, following Index straight into agsh rather
	/// than through GetLineAt. Returns 0 for null.
	/// </summary>
	public double GetMaxLineWidth(RenderingCell a)
	{
		double num = 0.0;
		if (a == null)
		{
			return num;
		}
		num = a.Cell.begs;
		while (a.Index > -1)
		{
			a = (RenderingCell)this.agsh[a.Index];
			bool flag = a.Cell.begs > num;
			if (flag)
			{
				num = a.Cell.begs;
			}
		}
		return num;
	}

	/// <summary>
	/// Returns null for an index past the end of the list and for image (bele) cells.
	/// </summary>
	private RenderingCell GetVisibleLine(int a)
	{
		ArrayList arrayList = this.GetLines(this.IncludeHidden);
		RenderingCell cell = (a < arrayList.Count) ? ((RenderingCell)arrayList[a]) : null;
		if (cell == null)
		{
			return null;
		}
		bool bele = cell.Line.bele;
		if (bele)
		{
			return null;
		}
		return cell;
	}
}
