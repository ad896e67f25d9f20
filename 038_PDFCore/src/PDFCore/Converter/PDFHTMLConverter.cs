/*
 * Turns one PDF page into an HTML fragment. A static factory creates one converter per page and
 * finds the page's index by its id. Parse emits the page's annotations first, then ParseHtml walks
 * the snapshots produced by the content stream parser. Text runs are grouped into spans by font,
 * and spaces or line breaks are added from how far each run sits from the one before it. Images
 * are decoded, rotated, scaled, flipped and masked, then saved into a folder named after the
 * document, and an img tag points at each saved file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using PDFCore.Rendering;
using PDFCore.Imaging;
using PDFCore.Utils;

namespace PDFCore.Converter
	{
		/// <summary>
		/// -- Summary --
        /// This class is used to extract html pages from a PDF file.
		/// </summary>

		internal class PDFHTMLConverter : PDFConverterBase
		{
			#region Private Members

			/// <summary>
			/// List of page images, cleared when the converter is disposed.
			/// </summary>
			public ArrayList pageimages;

			/// <summary>
			/// List of cached page objects (rendering snapshots)
			/// </summary>
			private List<PDFRenderingSnapshot> pageobjects;

			/// <summary>
			/// Flag on the converter that Parse and ParseHtml never read.
			/// </summary>
			public bool rendereachrun;

			private bool disposed;
			
			#endregion

			#region Public methods

			public bool AddFontStyleHTMLTagsToText
			{
				get { return base.AddFontStyleHTMLTagsToText; }
				set { base.AddFontStyleHTMLTagsToText = value; }
			}

			/// <summary>
			/// -- Summary --
			/// Factory Pattern - static method to create an array of pdfHTMLConverter page objects.
			/// </summary>
			/// <param name="doc">fully initilized PDFDocument object</param>
			/// <param name="type">format of the extracted images</param>
			/// <returns>The array of instances of the converter objects for each page</returns>
			public static PDFHTMLConverter[] getHTMLPages(PDFDocument doc, PDFUtils.ImageType type)
			{
				List<PDFHTMLConverter> pages = new List<PDFHTMLConverter>();
				for (int i = 0; i < doc.Pages.Count; ++i)
				{
					PDFPage page = doc.Pages[i];
					PDFHTMLConverter tc = new PDFHTMLConverter(page.Id, doc, type);
					pages.Add(tc);
				}
				return pages.ToArray();
			}

			/// <summary>
			/// -- Summary --
			/// Factory Pattern - static method to create an instance of a pdfHTMLPage.
			/// </summary>
			/// <param name="pid">id of the page to get the html from</param>
			/// <param name="doc">PDFDocument object of where the pid page is from</param>
			/// <param name="type">format of the extracted images</param>
			/// <returns>The instance of the converter object for the page</returns>
			public static PDFHTMLConverter getHTMLPage(int pid, PDFDocument doc, PDFUtils.ImageType type)
			{
				PDFHTMLConverter tc = new PDFHTMLConverter(pid, doc, type);
				return tc;
			}

			/// <summary>
			/// -- Summary --
			/// Private constructor sets up all the needed variables
			/// </summary>
			private PDFHTMLConverter(int objectID, PDFDocument doc, PDFUtils.ImageType type) :
				base(objectID, doc)
			{
				// PageNumber stays -1 when no page has the given id, which makes image file names
				// use page number 0.
				AddFontStyleHTMLTagsToText = true;
				GroupingObjectsSkipImages = false;
				PageNumber = -1;
				for (int index = 0; index < doc.Pages.Count; ++index)
				{
					PDFPage page = doc.Pages[index];
					if (page.Id == objectID)
					{
						PageNumber = index;
						break;
					}
				}
				this.imagetype = type;

				// Sets the scale that maps PDF page units to the output width.
				this.ScaleFactor = outputpagewidth / this.Width;
			}

			public override void Dispose()
			{
				if(!this.disposed) 
				{
					if(pageimages != null)
					{
						pageimages.Clear();
						pageimages = null;
					}
					if (pageobjects != null)
					{
						pageobjects.Clear();
						pageobjects = null;
					}
				}
				base.Dispose();
			}

            /// <summary>
            /// Saves one image snapshot as a file. The file name uses count + 1 and PageNumber + 1,
            /// and it must match the path makeImageHTML builds from the same count. If decoding
            /// fails or returns null, nothing is written, but the caller still emits the img tag.
            /// </summary>
            private void writeImage(PDFRenderingSnapshot snap, int count)
			{
				PDFObject img = doc.getObjectFromID(snap.ImageID);

				PDFMatrix start = snap.Start;

				string fname = EscapeDataString(doc.filename);

				if (!Directory.Exists(fname + ".images"))
				{
					Directory.CreateDirectory(fname + ".images");
				}

				Bitmap b = null;

				try
				{
					b = PDFImageDecoder.ImageDecode(img, doc);
				}
				catch
				{
				}

				if (b == null)
				{
					return;
				}

				double x = (double)b.Width;
				double y = (double)b.Height;

				// A negative angle is moved into 0..359, so -90 becomes 270.
				int angle = (int)Math.Round(start.RotationAngle, 0);

				if (angle < 0)
				{
					angle = angle + 360;
				}

				double buffer = angle * Math.PI / 180;

				// These are the sides of the box bounding the rotated bitmap. At 90 degrees a
				// 100x50 bitmap needs a 50x100 box.
				double newx = Math.Abs(x * Math.Cos(buffer)) + Math.Abs(y * Math.Sin(buffer));
				double newy = Math.Abs(x * Math.Sin(buffer)) + Math.Abs(y * Math.Cos(buffer));

				int newwidth = PDFUtils.PDFCoordinateRound(newx);
				int newheight = PDFUtils.PDFCoordinateRound(newy);

				if (angle != 0)
				{
					Bitmap b2 = new Bitmap(newwidth, newheight);

					using (Graphics g2 = Graphics.FromImage(b2))
					{
						PDFConverterBase.SetupGraphics(g2, TextSmoothingMode, VectorSmoothingMode, ImageInterpolationMode);

						g2.Clear(this.ImageBackgroundColor);
						// The bitmap is rotated about the centre of the new canvas and drawn
						// centred in it, so no corner is cut off.
						g2.TranslateTransform(newwidth / 2f, newheight / 2f);
						g2.RotateTransform((float)angle);
						g2.TranslateTransform((float)(-(float)(newwidth) / 2), (float)(-(float)(newheight) / 2));
						g2.DrawImage(b, new Point((newwidth - b.Width) / 2, (newheight - b.Height) / 2));
					}

					PDFUtils.DisposeBitmap(ref b);

					b = b2;
				}

				// The second pass resizes the bitmap to the size the image takes on the page, from
				// the matrix scales times the coordinate scale, again using a box for the
				// rotation.
				x = start.HScale * coordinatescalex;
				y = start.VScale * coordinatescaley;

				newx = Math.Abs(x * Math.Cos(buffer)) + Math.Abs(y * Math.Sin(buffer));
				newy = Math.Abs(x * Math.Sin(buffer)) + Math.Abs(y * Math.Cos(buffer));

				newwidth = PDFUtils.PDFCoordinateRound(newx);
				newheight = PDFUtils.PDFCoordinateRound(newy);
				{

					Bitmap b2 = new Bitmap(newwidth, newheight);

					using (Graphics g2 = Graphics.FromImage(b2))
					{
						PDFConverterBase.SetupGraphics(g2, TextSmoothingMode, VectorSmoothingMode, ImageInterpolationMode);

						g2.DrawImage(b, 0, 0, newwidth, newheight);
					}

					PDFUtils.DisposeBitmap(ref b);

					b = b2;

					#region Flip Image

					// flip1 matches a matrix with a negative horizontal scale and no skew. flip2
					// matches a negative vertical scale, or one mixed form with a negative a and
					// c. Rotate180FlipX amounts to a vertical flip and RotateNoneFlipX to a
					// horizontal one. When the angle is not zero, the two flips are swapped.
					bool flip1 = start[0][0] < 0 && start[0][1] == 0 && start[1][0] == 0 && start[1][1] > 0;
					bool flip2 = start[1][1] < 0 && start[1][0] == 0 && start[0][1] == 0 && start[0][0] > 0 ||
						start[0][0] < 0 && start[0][1] > 0 && start[1][0] < 0 && start[1][1] > 0;

					if ((flip1 && angle != 0) || (angle == 0 && flip2 == true))
					{
						b.RotateFlip(RotateFlipType.Rotate180FlipX);
					}

					if ((flip2 && angle != 0) || (angle == 0 && flip1 == true))
					{
						b.RotateFlip(RotateFlipType.RotateNoneFlipX);
					}
					#endregion

					PDFImageDecoder.DoMasks(img.Dictionary, doc, ref b, snap);

                    string imagepath = fname + ".images\\" + fname + ".page" + (PageNumber + 1) + ".image" + (count + 1) + "." + Enum.GetName(typeof(PDFUtils.ImageType), imagetype);

                    switch (imagetype)
                    {
                        case PDFUtils.ImageType.jpg:
                            b.Save(imagepath, ImageFormat.Jpeg);
                            break;
                        case PDFUtils.ImageType.bmp:
                            b.Save(imagepath, ImageFormat.Bmp);
                            break;
                        case PDFUtils.ImageType.emf:
                            b.Save(imagepath, ImageFormat.Emf);
                            break;
                        case PDFUtils.ImageType.tif:
                            b.Save(imagepath, ImageFormat.Tiff);
                            break;
                        case PDFUtils.ImageType.gif:
                            b.Save(imagepath, ImageFormat.Gif);
                            break;
                        case PDFUtils.ImageType.png:
                            b.Save(imagepath, ImageFormat.Png);
                            break;
                    }

                    PDFUtils.DisposeBitmap(ref b);
                }
            }

			/// <summary>
			/// Builds the img tag for the file writeImage saved with the same count; the path is
			/// relative and its folder and file both use the escaped document name.
			/// </summary>
			private string makeImageHTML(int count, string align)
			{
				string fname = EscapeDataString(doc.filename);

				string imagepath = fname + ".images\\" + fname + ".page" + (PageNumber + 1) + ".image" + (count + 1) + "." + Enum.GetName(typeof(PDFUtils.ImageType), imagetype);

				return "<img src=\"" + imagepath + "\" align=\"" + align + "\"/>";
			}

			/// <summary>
			/// -- Summary --
            /// The method to locate and spit out the html
			/// </summary>
			public string Parse()
			{

                StringBuilder sb = new StringBuilder();
				string tempstring = ParseAnnotations().Replace("\r\n", "<br />\r\n");
				if (tempstring.Length > 0)
				{
					Int32 intfs = PDFUtils.PDFCoordinateRound(fontscale * 10);
					tempstring = "<span style=\"font-size:" + intfs + "px;\">" + tempstring + "</span><br />\r\n";
				}
				sb.Append(tempstring);
				tempstring = ParseHtml();
				sb.Append(tempstring);

				tempstring = null;
				return sb.ToString();
			}

			/// <summary>
			/// Runs the content stream parser only when no snapshots are cached. ParseHtml drops
			/// the cache when it ends, so every ParseHtml call parses the page again.
			/// </summary>
			private List<PDFRenderingSnapshot> GetPageObjects()
			{
				if (this.pageobjects == null)
				{
					#region Execute Content Stream

					PDFContentStreamParser cp = new PDFContentStreamParser(
						unknownchar, ExtractTcSpace, AutoRotateAngle,
						OriginalWidth, OriginalHeight, Height,
						this.boundingx0, this.boundingx1, this.boundingy0, this.boundingy1,
						this.coordinatescalex, this.coordinatescaley, ExtraOffset);
					this.pageobjects = cp.Parse(ref dict, ref doc, true, new PDFContentStreamParser.EmbeddedFormProcessingCallback(this.processEmbeddedForm));
					#endregion
				}
				return this.pageobjects;
			}
			#endregion

			#region Private methods

			/// <summary>
			/// -- Summary --
			/// Tries to reassemble the PDF page in as close of as possible to the HTMLized PDF
			/// Ie. The text in the PDF that is on the far left will be at the left in the HTML 
			/// and they will also be broken up accordingly into spans and br markup.
			/// </summary>
			private string ParseHtml()
			{

				// On a whole page every object is kept; otherwise an object is kept only when its
				// start point lies inside the extraction rectangle, unless per-character clipping
				// is on.
				bool iswholepage = this.IsExtractingWholePage();
				
				this.GetPageObjects();

				//used to calculate the difference between text runs
				PDFRenderingSnapshot p = null;

				//used for rendering, start (cm modified location of the run) and end (True ending of the string, unmodified start matrix though, so conversions need to be performed)
				PDFRenderingSnapshot s = null;

				StringBuilder sb = new StringBuilder();

				double left = this.extractionx0;
				double right = this.extractionx1;
				double top = this.extractiony0;
				double bottom = this.extractiony1;

				int offset = 0;

				for (int i = 0; i < pageobjects.Count; i++)
				{
					s = pageobjects[i];

                    if (s.IsImage && s.ImageID != -1)
                    {
                        if (EnableImagesLayer 
							&& (iswholepage || (!(s.Start.X < left) && !(s.Start.X > right) && !(s.Start.Y < top) && !(s.Start.Y > bottom))))
                        {
                            this.writeImage(s, offset);
                            // Images starting left of the page's horizontal middle are aligned
                            // left, the rest right.
                            if (s.Start.X < (Width / 2.0))
                            {
                                sb.Append(makeImageHTML(offset, "left"));
                            }
                            else
                            {
                                sb.Append(makeImageHTML(offset, "right"));
                            }

							// Only images that were handled advance the counter, so file numbers
							// run 1, 2, 3 with no gaps.
							offset++;
                        }
                    }
                    else
                    if (!s.IsImage)
                    {
						if (iswholepage || RectanglePrecisionChar || (!(s.Start.X < left) && !(s.Start.X > right) && !(s.Start.Y < top) && !(s.Start.Y > bottom)))
						{

							string text = PDFUtils.replaceLowOrderASCII(s.Content);

							// Runs made only of space characters are skipped and never become the
							// previous run p, so they take no part in spacing.
							bool allspace = true;
							foreach (char c in text)
							{
								if (c != ' ')
								{
									allspace = false;
									break;
								}
							}

							if (!allspace)
							{
								string temp;

								// A base-14 font without an /Encoding entry has each character
								// mapped through unEncode before output.
								if (s.Font.isBase14Font == true && s.Font.Dictionary["/Encoding"] == null)
								{
									//make sure all the bytes of the text string being extracted are valid!
									temp = "";

									foreach (char c in s.Content)
									{
										temp = temp + s.Font.unEncode(c);
									}

									s.Content = temp;
									temp = null;
								}

								// A new span opens on the first run and each time the font differs
								// from the previous run's, closing the previous span first.
								if (p == null || !(s.SameFont(p)))
								{
									if (p != null && !(s.SameFont(p)))
									{
										sb.Append("</span>");
									}
									sb.Append("<span style=\"" + getHTMLFont(s) + "\">");
								}

								if (p != null)
								{
									double horizontal = s.Start.XDifference(p.Start);
									double vertical = s.Start.YDifference(p.Start);

									double space = s.getSpaceWidthScaled();
									double avgchar = s.findAvgCharWidth();
									double lastspace = p.getSpaceWidthScaled();
									double lastavgchar = p.findAvgCharWidth();

									// The two runs' average glyph widths are averaged and scaled.
									// A zero result becomes MaxValue and a negative one is made
									// positive, so a run with no width never adds a space. A
									// non-positive space width also becomes MaxValue.
									double charwidth = (avgchar + lastavgchar) / 2.0 * CharScalingFactor;
									double spacewidth = (space + lastspace) / 2.0 * SpaceScalingFactor;

									if (charwidth == 0)
									{
										charwidth = Double.MaxValue;
									}

									if (charwidth < 0)
									{
										charwidth = -1 * charwidth;
									}

									if (spacewidth <= 0)
									{
										spacewidth = Double.MaxValue;
									}

									double lastheight = p.findHeight();
									double newheight = s.findHeight();
									double lastheightD = p.findHeightD();
									double newheightD = s.findHeightD();

									PDFMatrix end = null;

									// end is p's end point advanced by the smaller of the two
									// widths, the shortest gap that still counts as a space.
									double maxvalue = Math.Min(charwidth, spacewidth);

									//approximate the space
									if ((spacewidth != Double.MaxValue || charwidth != Double.MaxValue))
									{
										end = p.End.updateMatrix(maxvalue);
									}

									if (vertical != 0)
									{
										vertical *= 1.0;
									}

									// Line break threshold, for example previous height 10 and new
									// descent-based height 2 give (10 + 2) × 0.84 = 10.08. A
									// vertical gap of 12 gives one break and a gap of 20.16 or
									// more gives two. When unwrapping, these become a space and
									// one break instead.
									double charheight = (Math.Abs(lastheight) + Math.Abs(newheightD)) * 0.84f;
									double charheight2 = Math.Abs(newheight);

									if (vertical > 0 && vertical >= charheight)
									{
										end = null;

										if (_unwrapText && vertical >= (charheight * 2))
										{
											sb.Append("<br />\r\n");
										}
										else if (_unwrapText)
										{
											sb.Append(" ");
										} 
										else if (vertical >= (charheight * 2))
										{
											sb.Append("<br /><br />\r\n");
										}
										else 
										{
											sb.Append("<br />\r\n");
										}
									}
									else if (vertical < 0 && (-1 * vertical) > charheight2)
									{
										end = null;
										if (_unwrapText && ((-1 * vertical) > (charheight2 * 2)))
										{
											sb.Append("<br />\r\n");
										}
										else if (_unwrapText)
										{
											sb.Append(" ");
										}
										else if ((-1 * vertical) > (charheight2 * 2))
										{
											sb.Append("<br /><br />\r\n");
										}
										else
										{
											sb.Append("<br />\r\n");
										}
									}

									if (horizontal > 0 && end != null)
									{
										// A space is added when the new run starts farther from
										// p's end than the minimum space would reach.
										double endc2a = end.XDifference(p.End);
										double distanceto = s.Start.XDifference(p.End);

										//adds the space
										//if the next run in the same text line is more than minimum space away
										if (distanceto > endc2a)
										{
											sb.Append(" ");
										}
									}

									horizontal = p.End.XDifference(s.Start);

									// dist is 0.89 of the advance of p's last character. It adds a
									// space when the new run ends left of p's start but the gap
									// from p's end is still wider than that.
									double a = p.stringwidths[p.stringwidths.Count - 1];

									//calcs odd cases if the start of the current string is less than the last strings advance width
									double dist = (p.End.updateMatrix(a).XDifference(p.End)) * .89f;

									//adds the space
									if (end != null && horizontal > dist && s.End[2][0] < p.Start[2][0] && sb.Length > 0)
									{
										sb.Append(" ");
									}
								}

								// Each character is kept only when its position before and after
								// advancing by its width lies within the extraction rectangle.
								// This clips runs that cross the rectangle's edge.
								if (!iswholepage && this.RectanglePrecisionChar)
								{
									PDFMatrix current = s.Start.newCopy();

									double x = s.Start[2][0];
									double y = s.Start[2][1];

									PDFConverterBase.adjustXY(this.AutoRotateAngle, s, ref x, ref y);

									StringBuilder calcText = new StringBuilder();

									for (int x2 = 0; x2 < s.stringwidths.Count; x2++)
									{

										bool inside = false;

										if (current[2][0] >= left && current[2][0] <= right && y >= top && current[2][1] <= bottom)
										{
											inside = true;
										}

										current = current.updateMatrix(s.stringwidths[x2]);

										if (inside && current[2][0] >= left && current[2][0] <= right && y >= top && current[2][1] <= bottom)
										{
											calcText.Append(s.ContentAsStringBuilder[x2]);
										}
									}
									if (this.DetectHyperlinks)
									{
										sb.Append(PDFUtils.Linkify(PDFUtils.ToHTMLUnicode(calcText.ToString())));
									}
									else
									{
										sb.Append(PDFUtils.ToHTMLUnicode(calcText.ToString()));
									}

									calcText = null;
								}
								else
								{
									if (this.DetectHyperlinks)
									{
										sb.Append(PDFUtils.Linkify(PDFUtils.ToHTMLUnicode(s.Content)));
									}
									else
									{
										sb.Append(PDFUtils.ToHTMLUnicode(s.Content));
									}
								}
								p = s;
							}
						}
                    }
				}
				// Closes the span left open by the last run; any output means at least one span
				// was opened, since images come before text runs only through img tags.
				if (sb.Length > 0)
				{
					sb.Append("</span>");
				}

				this.pageobjects.Clear();
				this.pageobjects = null;
				return sb.ToString();
			}

			/// <summary>
			/// Each two-byte array is read big-endian as one UTF-16 character, and every one found
			/// in the text is replaced by the letter sequence paired with it.
			/// </summary>
			private string replaceF(string text)
			{
				string startdouble = System.Text.Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x02 });
				string startsingle = System.Text.Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x01 });
				string starttriple = System.Text.Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x00 });
				string startquadripple = System.Text.Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x03 });
				string startquintuple = System.Text.Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x04 });

				text = text.Replace(startdouble, "fl").Replace(startsingle, "fi").Replace(starttriple, "ff").Replace(startquadripple, "ffi").Replace(startquintuple, "ffl");

				return text;
			}

			/// <summary>
			/// The span style joins the font family, size and colour CSS of the snapshot.
			/// </summary>
			private string getHTMLFont(PDFRenderingSnapshot s)
			{
				return getHTMLFontCSS(s.Font) + this.getFontSizeCSS(s) + this.getFontColorCSS(s);
			}
			#endregion
		}
    }
