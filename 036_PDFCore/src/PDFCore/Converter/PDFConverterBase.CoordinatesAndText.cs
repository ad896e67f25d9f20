/*
 * Turns a page's rendering snapshots into output positions, CSS-style font attributes and plain
 * text. Text positions start from a fragment's start and end matrices, shifted by Shiftx and
 * Shifty, which TopMargin, LeftMargin and AutoRotateAngle set. They are then scaled by
 * coordinatescalex and coordinatescaley and corrected for rotation through adjustX and adjustY.
 * Image positions follow a similar path in getImageCoords. getFontPx is the shared base for font
 * size and for the rotation correction in getTop and getLeft. parseTextWithFormatting reads a
 * table grid built by PrepareTableStructure, parseText walks a snapshot list in order, and
 * getAnnots resolves a page's /Annots entry into dictionaries.
 */
using PDFCore;
using PDFCore.Font;
using PDFCore.Rendering;
using PDFCore.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;

namespace PDFCore.Converter
{
    internal partial class PDFConverterBase : IDisposable
    {
        #region funcs

        #region position
        /// <summary>
        /// Calculates the top margin.
        /// </summary>
        /// <param name="sl">Start fragment matrix.</param>
        /// <param name="e">End fragment matrix.</param>
        /// <param name="ss">Snapshot fragment.</param>
        /// <param name="boundy0"></param>
        /// <param name="boundy1"></param>
        /// <returns>Returns margin top.</returns>
        protected double getTop(PDFMatrix sl, PDFMatrix e, PDFRenderingSnapshot ss, double boundy0, double boundy1)
        {
            // The matrix is copied so the scaling below leaves ss.Font.fontmatrix unchanged for
            // other snapshots of the same font.
            PDFMatrix fm = ss.Font.fontmatrix.newCopy();
            // The diagonal scale factor depends on AverageWidth. A Type3 font with an average
            // strictly between 1 and 160 gets 100, and any font above 160 gets 1000. Every other
            // case, including exactly 160 or a non-Type3 font under 160, stays unscaled. For
            // example, a Type3 font with average 50 turns a diagonal entry of 0.001 into 0.1.
            if (ss.Font.AverageWidth > 1 && ss.Font.AverageWidth < 160 && ss.Font.Type == FontType.Type3)
            {
                fm[0, 0] = fm[0, 0] * 100;
                fm[1, 1] = fm[1, 1] * 100;
            }
            else if (ss.Font.AverageWidth > 160)
            {
                fm[0, 0] = fm[0, 0] * 1000;
                fm[1, 1] = fm[1, 1] * 1000;
            }
            // The horizontal entry takes Tfs times Th/100, while the vertical entry takes Tfs
            // alone. With Tfs 12 and Th 50, fm[0,0] grows by 6 and fm[1,1] by 12.
            fm[0, 0] *= (ss.TextState.Tfs * (ss.TextState.Th / 100));
            fm[1, 1] *= ss.TextState.Tfs;
            // The product carries the font's scale and rotation into s, and the two lines after it
            // put back sl's own translation. As a result, s keeps the glyph orientation but stays
            // at the fragment's original origin. E is built the same way from e.
            PDFMatrix s = (fm * sl.newCopy());
            s[2, 0] = sl[2, 0] * 1;
            s[2, 1] = sl[2, 1] * 1;
            PDFMatrix E = (fm * e);
            E[2, 0] = e[2, 0] * 1;
            E[2, 1] = e[2, 1] * 1;
            double px = getFontPx(ss);
            // t is the distance from start to end in output units, used as the run length. For
            // example, t1 = 30 and t2 = 40 give t = 50.
            double t1 = (E[2, 0] - s[2, 0]) * coordinatescalex;
            double t2 = (E[2, 1] - s[2, 1]) * coordinatescaley;
            double t = Math.Sqrt((Math.Pow(t1, 2)) + (Math.Pow(t2, 2)));
            // The correction comes from the rotation of s, not of sl. At angle 0, adjustY returns
            // -px, so the result rises by one font height.
            double shifty = adjustY(s.RotationAnglei, t, px);
            // boundy0 cancels out here, leaving scaley * (boundy1 - y). This flips the y-up page
            // axis into a top-down offset. With boundy1 800, y 700, scale 1.5, ExtraOffset 0 and
            // px 12 at angle 0, the result is 150 - 12 = 138.
            return (coordinatescaley * (boundy1 - boundy0 - (sl[2, 1] - boundy0)) + ExtraOffset + shifty);
        }

        /// <summary>
        /// Calculates the left margin.
        /// </summary>
        /// <param name="sl">Start fragment matrix.</param>
        /// <param name="e">End fragment matrix.</param>
        /// <param name="ss">Snapshot fragment.</param>
        /// <param name="boundx0"></param>
        /// <param name="boundx1"></param>
        /// <returns>Returns left margin.</returns>
        protected double getLeft(PDFMatrix sl, PDFMatrix e, PDFRenderingSnapshot ss, double boundx0, double boundx1)
        {
            // The font-matrix preparation matches getTop step for step. The two must stay
            // identical for left and top to describe the same rotated run.
            PDFMatrix fm = ss.Font.fontmatrix.newCopy();
            if (ss.Font.AverageWidth > 1 && ss.Font.AverageWidth < 160 && ss.Font.Type == FontType.Type3)
            {
                fm[0, 0] = fm[0, 0] * 100;
                fm[1, 1] = fm[1, 1] * 100;
            }
            else if (ss.Font.AverageWidth > 160)
            {
                fm[0, 0] = fm[0, 0] * 1000;
                fm[1, 1] = fm[1, 1] * 1000;
            }
            fm[0, 0] *= (ss.TextState.Tfs * (ss.TextState.Th / 100));
            fm[1, 1] *= ss.TextState.Tfs;
            PDFMatrix s = (fm * sl.newCopy());
            s[2, 0] = sl[2, 0] * 1;
            s[2, 1] = sl[2, 1] * 1;
            PDFMatrix E = (fm * e);
            E[2, 0] = e[2, 0] * 1;
            E[2, 1] = e[2, 1] * 1;
            double px = getFontPx(ss);
            double t1 = (E[2, 0] - s[2, 0]) * coordinatescalex;
            double t2 = (E[2, 1] - s[2, 1]) * coordinatescaley;
            double t = Math.Sqrt((Math.Pow(t1, 2)) + (Math.Pow(t2, 2)));
            // adjustX returns 0 for angles from 0 to 90, so unrotated text gets no horizontal
            // correction.
            double shiftx = adjustX(s.RotationAnglei, t, px);
            // The result is the scaled distance from boundx0 to the start x. With x 100, boundx0
            // 0, scale 1.5 and no shift, the result is 150.
            return (coordinatescalex * (sl[2, 0] - boundx0) + shiftx);
        }
        #endregion

        /// <summary>
        /// Gives the same left and top values that getCoords formats as CSS, but as numbers; the
        /// two bodies have to be kept in step. All inputs are copied first, so the margin shifts
        /// applied here never reach the caller's matrices or snapshot.
        /// </summary>
        protected void getTextCoords(PDFMatrix e1, PDFRenderingSnapshot ss1, PDFMatrix sl1, out double top, out double left)
        {
            PDFMatrix e = e1.newCopy();
            PDFMatrix sl = sl1.newCopy();
            // Both matrices are moved by the margin offsets before measuring, so every position
            // already includes TopMargin and LeftMargin.
            e[2, 0] += Shiftx;
            e[2, 1] += Shifty;
            sl[2, 0] += Shiftx;
            sl[2, 1] += Shifty;
            PDFRenderingSnapshot ss = ss1.newCopy();
            ss.Start[2, 0] += Shiftx;
            ss.Start[2, 1] += Shifty;
            ss.End[2, 0] += Shiftx;
            ss.End[2, 1] += Shifty;
            // z and z1 are the width and height of the bounding box after rotation by
            // AutoRotateAngle. With w 600 and h 800, angle 0 gives z 600 and z1 800, while angle
            // 90 gives z 800 and z1 600.
            double alpha = PDFUtils.Deg2Rad(AutoRotateAngle);
            double w = boundingx1 - boundingx0;
            double h = boundingy1 - boundingy0;
            // Zero lower bounds measure positions from the origin of the shifted space. getTop
            // then measures top down from z1.
            double t1 = 0;
            double t2 = 0;
            double z = (h) * Math.Abs(Math.Sin(alpha)) + (w) * Math.Abs(Math.Cos(alpha));
            double z1 = (w) * Math.Abs(Math.Sin(alpha)) + (h) * Math.Abs(Math.Cos(alpha));
            left = getLeft(sl, e, ss, t1, z);
            top = getTop(sl, e, ss, t2, z1);
        }

        /// <summary>
        /// Returns a CSS fragment such as "left:150.0px;top:138.0px;". One decimal place is
        /// written, and the invariant culture keeps the decimal point a period on any locale.
        /// </summary>
        protected virtual string getCoords(PDFMatrix e1, PDFRenderingSnapshot ss1, PDFMatrix sl1)
        {
            // A missing start or end matrix yields an empty string, so the caller emits no
            // position.
            if (e1 == null || sl1 == null)
                return "";
            PDFMatrix e = e1.newCopy();
            PDFMatrix sl = sl1.newCopy();
            e[2, 0] += Shiftx;
            e[2, 1] += Shifty;
            sl[2, 0] += Shiftx;
            sl[2, 1] += Shifty;
            PDFRenderingSnapshot ss = ss1.newCopy();
            ss.Start[2, 0] += Shiftx;
            ss.Start[2, 1] += Shifty;
            ss.End[2, 0] += Shiftx;
            ss.End[2, 1] += Shifty;
            // These bounds repeat getTextCoords exactly; any change to one must be made to the
            // other.
            double alpha = PDFUtils.Deg2Rad(AutoRotateAngle);
            double w = boundingx1 - boundingx0;
            double h = boundingy1 - boundingy0;
            double t1 = 0;
            double t2 = 0;
            double z = (h) * Math.Abs(Math.Sin(alpha)) + (w) * Math.Abs(Math.Cos(alpha));
            double z1 = (w) * Math.Abs(Math.Sin(alpha)) + (h) * Math.Abs(Math.Cos(alpha));
            // Arguments are evaluated left to right, so getLeft runs before getTop.
            return String.Format(CultureInfo.InvariantCulture, "left:{0:F1}px;top:{1:F1}px;", getLeft(sl, e, ss, t1, z), getTop(sl, e, ss, t2, z1));
        }

        /// <summary>
        /// Returns text color in CSS format based on PDFRenderingSnapshot object.
        /// </summary>
        /// <param name="snapshot">The snapshot of the text.</param>
        /// <returns>Returns color in CSS format such as "color:#FABF21;".</returns>
        protected string getFontColorCSS(PDFRenderingSnapshot snapshot)
        {
            String ret = String.Empty;
            Color clr = snapshot.getFontColor();
            // Pure black (0,0,0) emits no color declaration at all. For example, R 250, G 191, B
            // 33 gives "color:#FABF21;".
            if (clr.R != 0 || clr.G != 0 || clr.B != 0)
            {
                ret = String.Format("color:#{0:X2}{1:X2}{2:X2};", clr.R, clr.G, clr.B);
            }
            // Opacity comes from the alpha of scn, whatever color getFontColor chose, and is
            // written with two decimals. Alpha 128 gives 128/255 = 0.502, written as
            // "opacity:0.50;". When the color is black and the alpha is 255, the result is empty.
            if (snapshot.GraphicsState.scn.A != 255)
            {
                ret += String.Format(CultureInfo.InvariantCulture, "opacity:{0:F};", snapshot.GraphicsState.scn.A / 255.0f);
            }

            return ret;
        }

        /// <summary>
        /// Returns a string which represenms the font size of the text in PDF rendering snapshot.
        /// </summary>
        /// <param name="g">The snapshot of the text.</param>
        /// <returns>Returns font size as a string, like "12".</returns>
        protected string getFontSizeHTML(PDFRenderingSnapshot g)
        {
            // The size is rounded by getFontSize, so a pixel size of 12.4 is written as "12".
            int ret = getFontSize(g);
            return ret.ToString();
        }

        /// <summary>
        /// Returns the height of the font after rendering as a number.
        /// </summary>
        /// <param name="g">The snapshot of the text.</param>
        /// <returns>Returns font size.</returns>
        protected int getFontSize(PDFRenderingSnapshot g)
        {
            // Math.Round with no mode rounds halves to even, so 12.5 becomes 12 and 13.5 becomes
            // 14.
            return (int)Math.Round(getFontPx(g), 0);
        }

        /// <summary>
        /// Returns font style from PDF snapshot.
        /// </summary>
        /// <param name="g">The snapshot of the text.</param>
        /// <returns>Returns font styles such as FontStyle.Bold, FontStyle.Italic,etc.</returns>
        protected FontStyle getFontStyle(PDFRenderingSnapshot g)
        {
            // Flags are OR-ed onto Regular, so a bold italic font yields Bold | Italic.
            FontStyle ret = FontStyle.Regular;
            if (g.Font.isBold)
            {
                ret |= FontStyle.Bold;
            }
            if (g.Font.isItalic)
            {
                ret |= FontStyle.Italic;
            }
            return ret;
        }

        /// <summary>
        /// Returns HTML color value which represents text color in PDF snapshot.
        /// </summary>
        /// <param name="s">The snapshot of the text.</param>
        /// <returns>Returns string such as "#FFDDAA".</returns>
        protected string getFontColorHTMLValue(PDFRenderingSnapshot s)
        {
            String ret = "#";

            // Render modes 1 and 5 take their color from SCN and every other mode from scn. Unlike
            // getFontColorCSS, black is written out as "#000000".
            if ((s.TextState.Tr == 1) || (s.TextState.Tr == 5))
            {
                ret = ret + (s.GraphicsState.SCN.R).ToString("X2") + (s.GraphicsState.SCN.G).ToString("X2") + (s.GraphicsState.SCN.B).ToString("X2");
            }
            else
            {
                ret = ret + (s.GraphicsState.scn.R).ToString("X2") + (s.GraphicsState.scn.G).ToString("X2") + (s.GraphicsState.scn.B).ToString("X2");
            }

            return ret;
        }

        /// <summary>
        /// Returns font color of the text in PDF PDFRenderingSnapshot.
        /// </summary>
        /// <param name="g">The PDF snaphot.</param>
        /// <returns>Returns Color object.</returns>
        public Color GetPDFGroupFontColor(PDFRenderingSnapshotGroup g)
        {
            // Only the group's representative Snapshot is consulted, not each member of the group.
            return g.Snapshot.getFontColor();
        }

        #region image coord funcs
        /// <summary>
        /// Returns position coordinates of result image.
        /// </summary>
        /// <param name="imrender">The snapshot of the PDF fragment.</param>
        /// <param name="top">Returns the image's position from top of the document.</param>
        /// <param name="left">Returns the image's position from left of the document.</param>
        protected void getImageCoords(PDFMatrix imrender, out double top, out double left)
        {
            // The size outputs are discarded, and false selects scaled output coordinates.
            double height, width;
            getImageCoords(imrender, out top, out left, out height, out width, false);
        }

        /// <summary>
        /// Returns position coordinates of result image. This method also returns width and height of the image.
        /// </summary>
        /// <param name="imrender">The snapshot of the PDF fragment.</param>
        /// <param name="top">Returns the image's position from top of the document.</param>
        /// <param name="left">Returns the image's position from left of the document.</param>
        /// <param name="rwidth">Returns the image's width.</param>
        /// <param name="rheight">Returns the image's height.</param>
        /// <param name="usePDFcoords">
        /// Indicates whether coordinates of the image are set in PDF format or HTML format. When usePDFcoords == true,
        /// the results will be set in PDF format. Otherwise the result will be set in HTML format.
        /// </param>
        protected void getImageCoords(PDFMatrix imrender, out double top, out double left, out double rwidth, out double rheight, bool usePDFcoords)
        {
            // The caller's matrix is shifted in place, not a copy. The margin offsets therefore
            // remain in imrender after the call, and a second call on the same matrix adds them
            // again.
            imrender[2, 0] += Shiftx;
            imrender[2, 1] += Shifty;
            // In output mode the size is scaled and rounded, while in page mode the raw matrix
            // scales are used. This keeps t1 and t2 below in the same units as the position they
            // adjust.
            double height = usePDFcoords ? imrender.VScale : PDFUtils.PDFCoordinateRound(imrender.VScale * this.coordinatescaley);
            double width = usePDFcoords ? imrender.HScale : PDFUtils.PDFCoordinateRound(imrender.HScale * this.coordinatescalex);
            // The branches below split the integer angle into 0, 1 to 90, -90 to -1, -180 to -91,
            // and everything else, meaning above 90 or below -180.
            int alpha = imrender.RotationAnglei;
            double radalpha = (alpha * Math.PI) / 180.0;

            // A mirror in x only: a negative horizontal scale with no rotation terms.
            bool isFlippedOnY = imrender[0, 0] < 0 && imrender[0, 1] == 0 && imrender[1, 0] == 0 && imrender[1, 1] > 0;

            // A vertical mirror either on its own or combined with rotation terms in one of two
            // sign patterns.
            bool isFlippedOnX = imrender[1, 1] < 0 && imrender[1, 0] == 0 && imrender[0, 1] == 0 && imrender[0, 0] > 0
                    || imrender[0, 0] < 0 && imrender[0, 1] > 0 && imrender[1, 0] < 0 && imrender[1, 1] > 0
                    || imrender[0, 0] > 0 && imrender[0, 1] < 0 && imrender[1, 0] < 0 && imrender[1, 1] < 0;

            // t1 and t2 move the matrix origin to the corner the output uses. By default, top is
            // lifted by one image height from the origin.
            double t1 = 0.0;
            double t2 = -1 * height;
            if (alpha == 0)
            {
                if (isFlippedOnY)
                {
                    // Mirroring in x puts the origin on the right edge, so left moves back by the
                    // width. A width of 100 gives t1 = -100.
                    t1 -= width;
                }

                if (isFlippedOnX)
                {
                    // When mirrored vertically, the origin is already the upper edge, so no lift
                    // is applied.
                    t2 = 0;
                }

                rheight = height;
                rwidth = width;
            }
            else if (alpha >= 0 && alpha <= 90)
            {
                // For 1 to 90 degrees, the reported size is the bounding box of the rotated image.
                // For example, width 100 and height 50 at 90 degrees give rheight 100, rwidth 50,
                // and t2 close to 0.
                t2 = -1 * height * Math.Cos(radalpha);
                rheight = PDFUtils.PDFCoordinateRound(width * PDFUtils.Sind(alpha) + height * PDFUtils.Cosd(alpha));
                rwidth = PDFUtils.PDFCoordinateRound(height * PDFUtils.Sind(alpha) + width * PDFUtils.Cosd(alpha));
            }
            else if (alpha < 0 && alpha >= -90)
            {
                // At -30 degrees with width 100 and height 50: t1 = 50 * -0.5 = -25, and t2 =
                // -43.3 - 50 = -93.3, which equals -rheight. rwidth is 86.6 + 25 = 111.6.
                t1 = height * Math.Sin(radalpha);
                t2 = -1 * height * Math.Cos(radalpha) + width * Math.Sin(radalpha);

                if (isFlippedOnX)
                {
                    t1 -= width * Math.Cos(radalpha);
                }

                rheight = PDFUtils.PDFCoordinateRound(width * PDFUtils.Sind(-1 * alpha) + height * PDFUtils.Cosd(-1 * alpha));
                rwidth = PDFUtils.PDFCoordinateRound(width * PDFUtils.Cosd(-1 * alpha) + height * PDFUtils.Sind(-1 * alpha));
            }
            else if (alpha < -90 && alpha >= -180)
            {
                // beta maps the angle into 0 to 89 degrees. At -180, beta is 0, giving t2 = 0 and
                // t1 = -width, and the reported size equals the unrotated width and height.
                double beta = 180.0f + alpha;
                double radbeta = (beta * Math.PI) / 180.0;
                t2 = -1 * width * Math.Sin(radbeta);
                t1 = -1 * width * Math.Cos(radbeta) - height * Math.Sin(radbeta);

                if (isFlippedOnX)
                {
                    t1 += width * Math.Cos(radbeta) + height * Math.Sin(radbeta);
                }

                if (isFlippedOnY)
                {
                    t2 += height * Math.Cos(radbeta) - width * Math.Sin(radbeta);
                }

                rheight = PDFUtils.PDFCoordinateRound(width * PDFUtils.Sind(alpha + 180) + height * PDFUtils.Cosd(alpha + 180));
                rwidth = PDFUtils.PDFCoordinateRound(width * PDFUtils.Cosd(alpha + 180) + height * PDFUtils.Sind(alpha + 180));
            }
            else
            {
                // gamma maps the remaining angles. At -270, gamma is 0, giving t1 = 0, rheight
                // equal to width and rwidth equal to height.
                double gamma = 270.0f + alpha;
                double radgamma = (gamma * Math.PI) / 180.0;
                t1 = -1 * width * Math.Sin(radgamma);
                t2 = 0;
                rheight = PDFUtils.PDFCoordinateRound(width * PDFUtils.Cosd(alpha + 270) + height * PDFUtils.Sind(alpha + 270));
                rwidth = PDFUtils.PDFCoordinateRound(width * PDFUtils.Sind(alpha + 270) + height * PDFUtils.Cosd(alpha + 270));
            }

            // The bounding origin is projected onto the rotated axes. At angle 0, xcorner is
            // boundingy0 and ycorner is boundingx0, and at 90 degrees the two swap. xcorner is
            // subtracted from y and ycorner from x below.
            var xcorner = Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0 + Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;
            var ycorner = Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0 + Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;

            if (usePDFcoords)
            {
                // In page mode, t2 is subtracted, so the default t2 of -height gives y - xcorner +
                // height: the upper edge in y-up coordinates.
                top = imrender[2, 1] - xcorner - t2;
                left = imrender[2, 0] - ycorner + t1;

            }
            else
            {
                // In output mode, y is flipped against Height and scaled. With Height 800, y 100,
                // xcorner 0, scale 1, an image height of 50 and ExtraOffset 0, top is 700 - 50 =
                // 650.
                top = PDFUtils.PDFCoordinateRound(this.coordinatescaley * (this.Height - (imrender[2, 1] - xcorner)) + t2 + ExtraOffset);
                left = PDFUtils.PDFCoordinateRound(this.coordinatescalex * (imrender[2, 0] - ycorner) + t1);
            }
        }

        /// <summary>
        /// The vertical margin offset added to every text and image origin. A margin of -1 counts
        /// as 0. At angle 0 the offset is TopMargin itself; at other angles, the left and top
        /// margins are projected onto the rotated axes, with a separate formula for each quadrant
        /// up to 90, 180, 270 and above.
        /// </summary>
        protected double Shifty
        {
            get
            {
                var top = TopMargin == -1 ? 0 : TopMargin;
                if (AutoRotateAngle == 0)
                {
                    return top;
                }
                var left = LeftMargin == -1 ? 0 : LeftMargin;
                double rang = PDFUtils.Deg2Rad(AutoRotateAngle);

                if (AutoRotateAngle <= 90)
                {
                    // For example, at 90 degrees with top 10 and left 20, the result is 10 * 0 +
                    // 20 * 1 = 20.
                    return top * Math.Cos(rang) + left * Math.Sin(rang);
                }
                if (AutoRotateAngle <= 180)
                {
                    return -1 * (top * Math.Cos(rang) - left * Math.Sin(rang));
                }
                if (AutoRotateAngle <= 270)
                {
                    return -1 * (top * Math.Cos(rang) + left * Math.Sin(rang));
                }
                return (top) * Math.Cos(rang) - left * Math.Sin(rang);
            }
        }

        /// <summary>
        /// The horizontal counterpart of Shifty, using the same -1-as-0 rule and quadrant split. At
        /// angle 0 it is -LeftMargin. At 90 degrees with left 20 and top 10, it is -(20 * 0 + 10 *
        /// 1) = -10.
        /// </summary>
        protected double Shiftx
        {
            get
            {
                var left = LeftMargin == -1 ? 0 : LeftMargin;
                if (AutoRotateAngle == 0)
                {
                    return -1 * left;
                }
                var top = TopMargin == -1 ? 0 : TopMargin;

                double rang = PDFUtils.Deg2Rad(AutoRotateAngle);
                if (AutoRotateAngle <= 90)
                {
                    return -1 * (left * Math.Cos(rang) + top * Math.Sin(rang));
                }
                if (AutoRotateAngle <= 180)
                {
                    return (left) * Math.Cos(rang) - top * Math.Sin(rang);
                }
                if (AutoRotateAngle <= 270)
                {
                    return left * Math.Cos(rang) + top * Math.Sin(rang);
                }
                return -1 * (left * Math.Cos(rang) - top * Math.Sin(rang));
            }
        }

        /// <summary>
        /// Horizontal correction for a rotated run, where width is the run length and height the
        /// font size in pixels. At -30 degrees with height 12, it returns 12 * sin(-30°) = -6.
        /// </summary>
        protected double adjustX(int rotationangle, double width, double height)
        {
            double alpha = PDFUtils.Deg2Rad(rotationangle);
            if (rotationangle >= 0 && rotationangle <= 90)
            {
                return 0;
            }
            else if (rotationangle < 0 && rotationangle >= -90)
            {
                return height * Math.Sin(alpha);
            }
            else if (rotationangle < -90 && rotationangle >= -180)
            {
                // Adding pi reflects the angle. At -180 this gives -width * 1 - 0 = -width, so the
                // run's left edge moves one run length to the left.
                alpha += Math.PI;
                return (-1 * width) * Math.Cos(alpha) - height * Math.Sin(alpha);
            }
            else
            {
                alpha += (3 * Math.PI / 2);
                return -1 * width * Math.Sin(alpha);
            }
        }

        /// <summary>
        /// Vertical correction paired with adjustX, taking the same arguments. At angle 0 it
        /// returns -height, so px 12 lifts the top by 12. At 90 degrees, cos is 0 and no lift
        /// remains. At -90, it returns -width.
        /// </summary>
        protected double adjustY(int rotationangle, double width, double height)
        {
            double alpha = PDFUtils.Deg2Rad(rotationangle);
            if (rotationangle == 0)
            {
                return -1 * height;
            }
            else if (rotationangle > 0 && rotationangle <= 90)
            {
                return -1 * (height * Math.Cos(alpha));
            }
            else if (rotationangle < 0 && rotationangle >= -90)
            {
                return width * Math.Sin(alpha) - height * Math.Cos(alpha);
            }
            else if (rotationangle < -90 && rotationangle >= -180)
            {
                alpha += Math.PI;
                return (-1 * width) * Math.Sin(alpha);
            }
            else
            {
                // Angles above 90 or below -180 get no vertical correction.
                return 0;
            }
        }

        #endregion image coord funcs

        /// <summary>
        /// Corrects encoding, custom positions and seps the text by rows and columns
        /// </summary>
        /// <returns>txt the deafult text</returns>
        protected string parseTextWithFormatting()
        {
            StringBuilder result = new StringBuilder();

            // This is evaluated once; it decides both the rectangle filter and which content mode
            // is used per cell.
            bool isExtractingWholePage = IsExtractingWholePage();

            // Progress jumps from 1 to 95 around the table preparation. The row count, column
            // counts and cell groups are read only after it.
            ReportProgressAndCheckCancellation(1);

            PrepareTableStructure(false);

            ReportProgressAndCheckCancellation(95);

            // This is the width of one space in page units, carried across cells. The first
            // non-empty cell of each row replaces it with that cell's own average space width.
            Double prevAveCharWidthInTable = 4f;

            int countRow = TableArrayRowCount;

            // prevRealSnap holds the first group of the previous row, firtsRealSnap the first
            // group of the current row, and secondRealSnap the last group of the previous row. The
            // line-break count and the hyphenation decision are made from these.
            PDFRenderingSnapshotGroup prevRealSnap = null;
            PDFRenderingSnapshotGroup firtsRealSnap = null;
            PDFRenderingSnapshotGroup secondRealSnap = null;
            for (int t = 0; t < countRow; t++)
            {
                StringBuilder sb = new StringBuilder();
                PDFRenderingSnapshotGroup lastRealSnapForRow = null;

                int countCols = GetTableArrayColumnCountInRow(t);
                for (int c = 0; c < countCols; c++)
                {
                    StringBuilder cname = new StringBuilder();
                    PDFRenderingSnapshotGroup pdfg = GetPDFGroupForCellInTable(t, c);
                    if (pdfg != null)
                    {

                        if (!pdfg.Snapshot.IsImage)
                        {
                            Boolean isOK = true;

                            // In a region extraction without character precision, a group is
                            // dropped when its start point lies outside the extraction rectangle.
                            // Points exactly on an edge are kept.
                            if (!isExtractingWholePage && !RectanglePrecisionChar)
                            {
                                if (pdfg.Snapshot.Start[2, 0] < this.extractionx0)
                                {
                                    isOK = false;
                                }
                                if (pdfg.Snapshot.Start[2, 0] > this.extractionx1)
                                {
                                    isOK = false;
                                }
                                if (pdfg.Snapshot.Start[2, 1] < this.extractiony0)
                                {
                                    isOK = false;
                                }
                                if (pdfg.Snapshot.Start[2, 1] > this.extractiony1)
                                {
                                    isOK = false;
                                }
                            }

                            if (isOK)
                            {
                                //get the snapshot grops texts inside whereas concatinate with every one
                                if (!isExtractingWholePage && RectanglePrecisionChar)
                                {
                                    cname.Append(getPDFGroupMultilineContent(pdfg, true, true));
                                }
                                else
                                {
                                    cname.Append(getPDFGroupMultilineContent(pdfg, true, false));
                                }


                                // Control-source groups are kept even when their text is empty.
                                if (cname.Length > 0 || pdfg.Snapshot.IsControlSourceType)
                                {
                                    string tempstring = PDFUtils.RemoveDoubleSpaces(cname.ToString());
                                    cname = null;
                                    cname = new StringBuilder(tempstring);

                                    //calculate the approx spaces between snapshot groups
                                    int spaces = 0;

                                    // The first kept cell pads from the extraction's left edge,
                                    // and later cells pad from the previous cell's right edge. For
                                    // example, a left of 100, extractionx0 40 and space width 6
                                    // give round(60/6) = 10 spaces. A gap of 30 with width 6 gives
                                    // 5. Halves round to even, so 2.5 gives 2.
                                    if (lastRealSnapForRow == null)
                                    {
                                        prevAveCharWidthInTable = pdfg.Snapshot.CalculateAvgSpaceWidthFromSnapshot();

                                        Double x = pdfg.PDFCell.Left - this.extractionx0;
                                        spaces = (Int32)Math.Round(x / prevAveCharWidthInTable);
                                    }
                                    else
                                    {
                                        spaces =
                                            (Int32)
                                                Math.Round(Math.Abs(pdfg.PDFCell.Left - lastRealSnapForRow.PDFCell.Right) / prevAveCharWidthInTable);
                                    }

                                    // Cells that touch with no computed gap still get one space,
                                    // unless either side already has one at the seam.
                                    if (spaces == 0 && sb.Length > 0 && cname.Length > 0 && sb[sb.Length - 1] != ' ' && cname[0] != ' ')
                                    {
                                        spaces = 1;
                                    }

                                    if (spaces > 0)
                                    {
                                        cname.Insert(0, "".PadLeft(spaces));
                                    }

                                    // Runs on the padded cell text, just before it joins the row.
                                    PDFUtils.replaceLowOrderASCII(cname);
                                    sb.Append(cname);

                                    if (firtsRealSnap == null)
                                        firtsRealSnap = pdfg;

                                    //store the last group for spacing
                                    lastRealSnapForRow = pdfg;
                                }
                            }
                        }
                    }
                }

                // The number of blank lines is the count of intervals since the previous row,
                // divided by IntervalsPerLineBreak (treated as at least 1) and floored. For
                // example, 5 intervals at 2 per break give 2. It applies only when both this row
                // and the previous row produced text.
                int lineBreaks = 0;
                if (PreserveFormattingOnTextExtraction_recreateLineBreaks && prevRealSnap != null && firtsRealSnap != null)
                {
                    // rounding
                    lineBreaks = (Int32)Math.Floor((float)firtsRealSnap.Snapshot.CalculateNumOfLineBreakIntervalsAfterPrevious(prevRealSnap.Snapshot) / (float)Math.Max(1, PreserveFormattingOnTextExtraction_IntervalsPerLineBreak));

                    for (int i = 0; i < lineBreaks; i++)
                    {
                        result.AppendLine();
                    }
                }

                // Hyphen removal at the row join is allowed only when this row's first group and
                // the previous row's last group share a font.
                bool isSamePreFont = false;
                if (secondRealSnap != null && firtsRealSnap != null)
                {
                    isSamePreFont = firtsRealSnap.Snapshot.SameFont(secondRealSnap.Snapshot);
                }
                else
                {
                    isSamePreFont = false;
                }

                // A row with no kept text leaves both trackers null. The next row then gets no
                // line-break count and no hyphen join.
                prevRealSnap = firtsRealSnap;
                firtsRealSnap = null;
                secondRealSnap = lastRealSnapForRow;

                string addning = sb.ToString();
                if (lineBreaks == 0)
                {
                    PDFUtils.OutputTextAddElement(ref result, addning, false, AutoRemoveHyphenation && isSamePreFont, true, search_wordMatchingPunctuationMarks, false, false);
                }
                else
                {
                    // After the blank lines, one more line break is written, so 2 breaks put three
                    // newlines before the row.
                    result.AppendLine().Append(addning);
                }
            }

            ReportProgressAndCheckCancellation(99);

            // An empty trim set removes all trailing white space, including line breaks.
            return result.ToString().TrimEnd(new char[0]);
        }

        /// <summary>
        /// Returns filtered text.
        /// </summary>
        /// <param name="inputObjects">The list of snapshots as a source to process.</param>
        /// <returns>Returns filtered text.</returns>
        protected string parseText(List<PDFRenderingSnapshot> inputObjects)
        {
            return parseText(inputObjects, false);
        }

        /// <summary>
        /// Returns filtered text with the control of setting the page text map for the text search function.
        /// </summary>
        /// <param name="inputObjects">The list of snapshots as a source to process.</param>
        /// <param name="textMapGenerationForSearch">Boolean flag specifying whether to keeprecord of the coordinates and size of lines of text on the page.</param>
        /// <returns>Returns filtered text.</returns>
        protected string parseText(List<PDFRenderingSnapshot> inputObjects, Boolean textMapGenerationForSearch)
        {
            // Read once and used both for the rectangle filter and for the final trimming rule.
            Boolean isExtractingWholePage = IsExtractingWholePage();
            PDFRenderingSnapshot prevPDFRenderingSnapshot = null;
            PDFRenderingSnapshot curPDFRenderingSnapshot = null;

            // The result string.
            StringBuilder result = new StringBuilder();

            // Local copies of the extraction bounds are used in every comparison in the loop.
            double tempextractionx0 = this.extractionx0;
            double tempextractionx1 = this.extractionx1;
            double tempextractiony0 = this.extractiony0;
            double tempextractiony1 = this.extractiony1;

            // Iterating text rendering snapshot object list.
            for (int i = 0; i < inputObjects.Count; i++)
            {
                curPDFRenderingSnapshot = inputObjects[i];
                // Images are skipped and never become the previous snapshot.
                if (curPDFRenderingSnapshot.IsImage)
                {
                    continue;
                }

                if (!curPDFRenderingSnapshot.IsControlSourceType)
                {
                    // Empty content also counts as blank, because the scan never clears the flag.
                    // A blank snapshot adds one space unless no text has been handled yet, and it
                    // does not become the previous snapshot.
                    Boolean isPreviousWhitespace = true;
                    string thiscontent = curPDFRenderingSnapshot.Content;

                    for (int k = 0; k < thiscontent.Length; k++)
                    {
                        if (thiscontent[k] != ' ')
                        {
                            isPreviousWhitespace = false;
                            break;
                        }
                    }

                    if (isPreviousWhitespace)
                    {
                        if (prevPDFRenderingSnapshot == null)
                        {
                            continue;
                        }
                        result.Append(' ');
                        continue;
                    }
                }

                // The same inclusive start-point filter as in parseTextWithFormatting. A rejected
                // snapshot does not update the previous snapshot.
                if (!isExtractingWholePage && !RectanglePrecisionChar)
                {
                    if (curPDFRenderingSnapshot.Start[2, 0] < tempextractionx0)
                    {
                        continue;
                    }
                    if (curPDFRenderingSnapshot.Start[2, 0] > tempextractionx1)
                    {
                        continue;
                    }
                    if (curPDFRenderingSnapshot.Start[2, 1] < tempextractiony0)
                    {
                        continue;
                    }
                    if (curPDFRenderingSnapshot.Start[2, 1] > tempextractiony1)
                    {
                        continue;
                    }
                }

                // Check font type parameter /Encoding.
                if (curPDFRenderingSnapshot.Font.isBase14Font && curPDFRenderingSnapshot.Font.Dictionary["/Encoding"] == null)
                {
                    StringBuilder sbname = new StringBuilder();
                    foreach (char j in curPDFRenderingSnapshot.Content)
                    {
                        sbname.Append(curPDFRenderingSnapshot.Font.unEncode(j));
                    }
                    curPDFRenderingSnapshot.Content = sbname.ToString();
                }

                if (!isExtractingWholePage && RectanglePrecisionChar)
                {
                    int snapshotIndexStart;
                    bool clipSymbolsCut;
                    // The snapshot is passed by ref, and the variable ends up as the previous
                    // snapshot below, so whatever LimitSnapshotByExtractionArea leaves there
                    // drives the next spacing and row tests. snapshotIndexStart goes to the search
                    // map.
                    string resultstr = LimitSnapshotByExtractionArea(ref curPDFRenderingSnapshot,
                        false,
                        out snapshotIndexStart,
                        out clipSymbolsCut);

                    if (curPDFRenderingSnapshot.IsControlSourceType)
                    {
                        resultstr = curPDFRenderingSnapshot.GetControlValueAsText(resultstr);
                    }
                    if (RTLTextAutoDetectionEnabled)
                    {
                        resultstr = PDFUtils.ReverseArabicHebrewWordsIfAny(resultstr);
                    }


                    // Measured against the previous kept snapshot, which is null for the first
                    // one.
                    int spacesChars =
                        curPDFRenderingSnapshot.CalculateNumberOfSpacesBetweenObjects(prevPDFRenderingSnapshot, SpaceWidthMultipleNewColumn);

                    // Calculate if current PDFRenderingSnapshot object is in the same text row as the previous one.
                    bool SameRow = curPDFRenderingSnapshot.SameRow(prevPDFRenderingSnapshot);

                    // In this mode the search map receives the limited text before trimming.
                    if (textMapGenerationForSearch)
                    {
                        search_AddFullPageTextFromSnapshotObject(resultstr, i, snapshotIndexStart, spacesChars, SameRow);
                    }

                    if (TrimSpaces)
                    {
                        resultstr = resultstr.Trim();
                    }

                    // Lines are joined only with unwrapping on, when the previous content does not
                    // end in '.' and IsNextLineInParagraph agrees.
                    bool SameParagraph = UnwrapText && prevPDFRenderingSnapshot != null && !PDFUtils.EndsWith(prevPDFRenderingSnapshot.Content, '.', true) && IsNextLineInParagraph(curPDFRenderingSnapshot, prevPDFRenderingSnapshot);

                    PDFUtils.OutputTextAddElement(ref result, resultstr, SameParagraph, AutoRemoveHyphenation, search_wordMatchingPunctuationMarks, !SameRow, spacesChars > 0);
                }
                else
                {
                    // Preparing result string.
                    string resultstr = curPDFRenderingSnapshot.Content;
                    if (curPDFRenderingSnapshot.IsControlSourceType)
                    {
                        resultstr = curPDFRenderingSnapshot.GetControlValueAsText(resultstr);
                    }

                    // With ExtractShadowLikeText on, the content is only trimmed. Otherwise the
                    // cleaned content replaces it before trimming. Control values skip both steps.
                    if (TrimSpaces && !curPDFRenderingSnapshot.IsControlSourceType)
                    {
                        if (ExtractShadowLikeText)
                        {
                            resultstr = resultstr.Trim();
                        }
                        else
                        {
                            resultstr = curPDFRenderingSnapshot.GetContentCleanedFromInvisibleOrSmallSymbols().Trim();
                        }
                    }
                    else if (!ExtractShadowLikeText && !curPDFRenderingSnapshot.IsControlSourceType)
                    {
                        resultstr = curPDFRenderingSnapshot.GetContentCleanedFromInvisibleOrSmallSymbols();
                    }

                    if (RTLTextAutoDetectionEnabled && !curPDFRenderingSnapshot.IsControlSourceType)
                    {
                        resultstr = PDFUtils.ReverseArabicHebrewWordsIfAny(resultstr);
                    }

                    int spacesChars =
                        curPDFRenderingSnapshot.CalculateNumberOfSpacesBetweenObjects(prevPDFRenderingSnapshot, SpaceWidthMultipleNewColumn);

                    // Calculate if current PDFRenderingSnapshot object is in the same text row as the previous one.
                    bool SameRow = curPDFRenderingSnapshot.SameRow(prevPDFRenderingSnapshot);

                    bool SameParagraph = UnwrapText && prevPDFRenderingSnapshot != null && !PDFUtils.EndsWith(prevPDFRenderingSnapshot.Content, '.', true) && IsNextLineInParagraph(curPDFRenderingSnapshot, prevPDFRenderingSnapshot);

                    PDFUtils.OutputTextAddElement(ref result, resultstr, SameParagraph, AutoRemoveHyphenation, search_wordMatchingPunctuationMarks, !SameRow, spacesChars > 0);

                    if (textMapGenerationForSearch)
                    {
                        // In this mode the search map receives the raw Content after output, not
                        // the cleaned string.
                        search_AddFullPageTextFromSnapshotObject(curPDFRenderingSnapshot.Content, i, 0, spacesChars, SameRow);
                    }
                }

                // Only snapshots that reach output become the previous one for spacing, row and
                // paragraph tests.
                prevPDFRenderingSnapshot = curPDFRenderingSnapshot;
            }

            // Replace ligature characters with their respective letter sequences
            String ff = System.Text.Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x00 });
            String fi = System.Text.Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x01 });
            String fl = System.Text.Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x02 });
            String ffi = System.Text.Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x03 });
            String ffl = System.Text.Encoding.BigEndianUnicode.GetString(new byte[] { 0xFB, 0x04 });

            // Each replacement looks for a different single character, so the order of these calls
            // does not change the result.
            result.Replace(fl, "fl");
            result.Replace(fi, "fi");
            result.Replace(ff, "ff");
            result.Replace(ffi, "ffi");
            result.Replace(ffl, "ffl");

            // Return the string tirmmed.
            return isExtractingWholePage ? result.ToString() : result.ToString().Trim(' ', '\r', '\n');
        }

        /// <summary>
        /// Gets array of dictionaries of PDF page annotations.
        /// </summary>
        /// <param name="doc">Source PDF document object.</param>
        /// <param name="pageDict">Source PDF page object.</param>
        /// <returns>Array of dictionaries of annotation objects.</returns>
        internal static PDFDictionary[] getAnnots(PDFDocument doc, PDFDictionary pageDict)
        {
            // Collected untyped and converted to a PDFDictionary array on each return.
            ArrayList results = new ArrayList();
            string annots = pageDict["/Annots"];
            if (annots != null)
            {
                // A value not starting with '[' is taken as a reference, with its first
                // space-separated token used as the object number.
                if (!PDFUtils.StartsWith(annots, '['))
                {
                    int idref = PDFUtils.IntParseFast(annots.Split(new char[] { ' ' })[0]);
                    int offset = doc.getOffsetFromID(idref);
                    // A negative offset means the object is looked up in the object streams. The
                    // first stream holding the id supplies the text; if none does, the reference
                    // string stays as it is.
                    if (offset < 0)
                    {
                        // in objstml!
                        foreach (PDFObjectStm o in doc.objstmobjects)
                        {
                            if (o.Contains(idref.ToString()))
                            {
                                annots = o[idref.ToString()];
                                break;
                            }
                        }
                    }
                    else
                    {
                        // This moves the shared document stream. When the referenced object reads
                        // as a dictionary, the reference is wrapped in brackets so it is handled
                        // as a one-element list; otherwise the text that was read is used as the
                        // array.
                        doc.docstream.Seek(offset, SeekOrigin.Begin);
                        PDFDictionary result;
                        string read = doc.ReadObjectHeader(out idref, out result);
                        if (result != null)
                        {
                            annots = '[' + annots + ']';
                        }
                        else
                        {
                            annots = read;
                        }
                    }
                }
                // Collapses white space and strips the brackets, so both the inline and the
                // resolved forms reach the same parsing.
                annots = PDFUtils.ShrinkContinuousSpacesAndNewLines(annots).Trim();
                annots = PDFUtils.StripSquareBrackets(annots);
                if (PDFUtils.isDictionary(annots))
                {
                    PDFDictionary result = new PDFDictionary(annots);
                    results.Add(result);
                }
                else
                {
                    annots = PDFUtils.RemoveDoubleSpaces(annots);
                    // A list of inline dictionaries is parsed and returned directly.
                    if (annots.Length > 2 && annots[0] == '<' && annots[1] == '<')
                    {
                        return PDFUtils.getPDFDictionaryArray(annots, doc);
                    }
                    else
                    {
                        string inlined;

                        // Inline dictionaries are cut out one by one until none remain, and the
                        // leftover text holds references.
                        annots = PDFUtils.findAndCutInlineDictionary(annots, out inlined);
                        while (inlined != null)
                        {
                            results.Add(new PDFDictionary(inlined));
                            annots = PDFUtils.findAndCutInlineDictionary(annots, out inlined);
                        }
                        string[] tokens = PDFUtils.SplitStringIntoTokens(annots);
                        // References are read in triples, taking the first token of each as the
                        // id. "5 0 R 7 0 R" yields ids 5 and 7, each tagged with /MyAdictId. Two
                        // tokens or fewer yield only the inline dictionaries.
                        if (tokens.Length > 2)
                        {
                            for (int i = 0; i < tokens.Length; i += 3)
                            {
                                PDFDictionary pd = doc.getDictionaryFromID(PDFUtils.IntParseFast(tokens[i]));
                                pd.Add("/MyAdictId", tokens[i]);
                                results.Add(pd);
                            }
                        }
                        return (PDFDictionary[])results.ToArray(typeof(PDFDictionary));
                    }
                }
            }
            // A page with no /Annots returns an empty array.
            return (PDFDictionary[])results.ToArray(typeof(PDFDictionary));
        }

        /// <summary>
        /// Returns font size as CSS tag.
        /// </summary>
        /// <param name="s">The snapshot of the text.</param>
        /// <returns>Returns font size as CSS e.g. font-size:14px;</returns>
        protected string getFontSizeCSS(PDFRenderingSnapshot s)
        {
            double fontheight = getFontPx(s);
            // Rounds halves to even, so 13.5 px gives "font-size:14px;" and 12.5 px gives
            // "font-size:12px;".
            return String.Concat("font-size:", ((int)Math.Round(fontheight, 0)), "px;");
        }

        /// <summary>
        /// Returns font size in pixels.
        /// </summary>
        /// <param name="s">The snapshot of the text.</param>
        /// <returns>Returns the scaled font size in pixels.</returns>
        protected double getFontPx(PDFRenderingSnapshot s)
        {
            // Every size and position helper here goes through this method, so a change to
            // fontscale moves both sizes and the rotation corrections.
            return s.getFontSizePXUnscaled() * fontscale;
        }

        /// <summary>
        /// Returns string as a data string.
        /// </summary>
        /// <param name="data">Data string.</param>
        /// <returns>Returns string with escaped result.</returns>
        public String EscapeDataString(String data)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char symbol in data)
            {
                // Each character is tested as a one-character string against Unreserved.
                if (Unreserved.IsMatch(symbol.ToString()))
                {
                    escaped.Append(symbol);
                }
                else
                {
                    escaped.Append("%");
                    // The UTF-16 code is written in at least two uppercase hex digits after '%'.
                    // Code 0x20 gives "%20", and 0x4E2D gives "%4E2D", because x2 sets only a
                    // minimum width.
                    escaped.Append(string.Format("{0:x2}", (int)symbol).ToUpper());
                }
            }
            return escaped.ToString();
        }

        #endregion funcs
    }
}
