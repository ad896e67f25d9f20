/*
 * Wraps one PDF page dictionary and exposes its geometry, content, annotations, resources,
 * thumbnail, page actions and per-page settings as objects. Each of these is built lazily from a
 * dictionary entry the first time it is read, cached in a field, and written back to the same
 * dictionary when changed. Page size comes from the stored rectangle arrays: PageBox combines the
 * two base rectangles, and every box setter maps its rectangle through the current rotation before
 * storing it. Creating the canvas wraps the existing content in q/Q state operators so that new
 * drawing is kept apart from it. CreateCopy either binds a page that has no document yet to a
 * document, or deep-copies it for another one.
 */
using System;
using System.Collections.ObjectModel;

namespace Bytescout.PDF
{
    /// <summary>
    /// AutoDual exposes the class to COM with a dual interface. Members marked ComVisible(false)
    /// are hidden from COM, but the float-argument box-setter overloads remain visible and do the
    /// same work.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public sealed class Page
    {
        /// <summary>
        /// Reading this forces Resources to load. If the page has no resource entry, that load
        /// creates an empty resource dictionary and stores it in the page.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public ReadOnlyCollection<Image> Images
        {
            get
            {
                return Resources.Images;
            }
        }

        /// <summary>
        /// Returns the width of PageBox, so a crop rectangle narrower than the base rectangle
        /// limits it. The setter rejects zero and negative values with an ArgumentException that
        /// has no message, and otherwise rewrites a rectangle array through SetWidth.
        /// </summary>
        public float Width
        {
            get
            {
                return PageBox.Width;
            }
            set
            {
                if (value <= 0)
                {
                    throw new System.ArgumentException();
                }
                else
                {
                    SetWidth(value);
                }
            }
        }

        /// <summary>
        /// Returns the height of PageBox. The setter rejects values of zero or less. SetHeight
        /// keeps the bottom edge fixed and moves the other edge.
        /// </summary>
        public float Height
        {
            get
            {
                return PageBox.Height;
            }
            set
            {
                if (value <= 0)
                {
                    throw new System.ArgumentException();
                }
                else
                {
                    SetHeight(value);
                }
            }
        }

        /// <summary>
        /// Mapped through PdfEnumMapper in both directions. The getter hands the mapper null when
        /// the entry is missing or is not a PdfNumber. All four rectangle-based box setters read
        /// this value to decide how to transform their input.
        /// </summary>
        public RotationAngle RotationAngle
        {
            get
            {
                return PdfEnumMapper.PdfNumberToRotationAngle(dictionary[StringLookup.GetString("ᡎ潐ⵒ႔ॖॸꥨ匚ऀ\uaaac", 63338)] as PdfNumber);
            }
            set
            {
                dictionary.Set(StringLookup.GetString("㽝溟ⵟ\u10e3ॱॡꥱ厣ढ\ua90a९ߩ牗⏁砃窟ⅇ戉\u3b2c\u244d\uaacf㽈㍊ﷇ濜㤞㤋코헔錚ᑆ羰", 60590), PdfEnumMapper.RotationAngleToPdfNumber(value));
            }
        }

        /// <summary>
        /// Created on first access by CreateCanvas, which also rewrites the page's content entry.
        /// After that the cached instance is returned, so the content is wrapped only once per Page
        /// object.
        /// </summary>
        public Canvas Canvas
        {
            get
            {
                if (canvas == null)
                {
                    CreateCanvas();
                }

                return canvas;
            }
        }

        /// <summary>
        /// Loaded on first read. The private setter is used by CreateCopy: it replaces both the
        /// cached collection and the dictionary's array with the one returned by
        /// GetAnnotationArray, so the two stay in sync.
        /// </summary>
        public AnnotationCollections Annotations
        {
            get
            {
                if (this.annotations == null)
                {
                    this.LoadAnnotations();
                }
                return this.annotations;
            }
            private set
            {
                this.annotations = value;
                this.dictionary.Set(StringLookup.GetString("㽝潋Ⅹ\u10df\u072cॾ\ua83cचऀ\ua95f छ\ue6db敔矌硞础面穒磖线", 58964), this.annotations.GetAnnotationArray());
            }
        }

        /// <summary>
        /// When the page has no thumbnail stream the field stays null, so every get repeats the
        /// lookup. Setting a non-null image stores its PDF object in the dictionary. Setting null
        /// removes the entry.
        /// </summary>
        public Image Thumbnail
        {
            get
            {
                if (thumbnail == null)
                {
                    LoadThumbnail();
                }

                return thumbnail;
            }
            set
            {
                this.thumbnail = value;

                if (thumbnail != null)
                {
                    dictionary.Set(StringLookup.GetString("㽛濝Ⅿ\u10f3\u0722ॠॷ-७ए-क", 59429), thumbnail.GetPdfObject());
                }
                else
                {
                    dictionary.Remove(StringLookup.GetString("㽛濝Ⅿ\u10f3\u0722ॠॷ-७ए-क", 59429));
                }
            }
        }

        /// <summary>
        /// When no action is stored the field stays null and each get repeats the lookup. The
        /// setter goes through SetAction, which caches and stores a CloneFor copy rather than the
        /// passed object itself.
        /// </summary>
        public Action OnOpened
        {
            get
            {
                if (onOpened == null)
                {
                    LoadAction(StringLookup.GetString("㽖濎Ⅿ\u10f0", 57596));
                }

                return onOpened;
            }
            set
            {
                SetAction(value, StringLookup.GetString("㽖濎Ⅿ\u10f0", 61807));
            }
        }

        /// <summary>
        /// Same lazy pattern as OnOpened. Setting null removes the entry and may drop the whole
        /// action container.
        /// </summary>
        public Action OnClosed
        {
            get
            {
                if (onClosed == null)
                {
                    LoadAction(StringLookup.GetString("㽝潉Ⅾ\u10ea\u072a", 61027));
                }

                return onClosed;
            }
            set
            {
                SetAction(value, StringLookup.GetString("㽝潉Ⅾ\u10ea\u072a\uaade\u0906", 60549));
            }
        }

        /// <summary>
        /// Each constructor assigns a new empty collection. Nothing in this class reads it back or
        /// writes it to the page dictionary.
        /// </summary>
        public WatermarkCollection Watermarks
        {
            get;
            private set;
        }

        /// <summary>
        /// Write-only. It stores the page tree of the owning collection in the dictionary, and a
        /// null value throws NullReferenceException at value.GetPageTree().
        /// </summary>
        internal PageCollection ParentCollection
        {
            set
            {
                dictionary.Set(StringLookup.GetString("㽝潌", 61476), value.GetPageTree());
            }
        }

        /// <summary>
        /// Loaded lazily by LoadResources. Reading it on a page without resources inserts a new
        /// empty resource dictionary into the page.
        /// </summary>
        internal AcroFormState Resources
        {
            get
            {
                if (resources == null)
                {
                    LoadResources();
                }

                return resources;
            }
        }

        /// <summary>
        /// Combines the base rectangle with the crop rectangle, taking the smaller width and height
        /// and choosing each origin coordinate with SelectCoordinate. Example: a base array [0 0
        /// 612 792] and a crop array [10 20 510 720] give base (0,0,612,792) and crop
        /// (10,20,500,700). The result is width 500, height 700, X = SelectCoordinate(0,10) = 10
        /// and Y = 20. When both entries are missing, the result is an all-zero rectangle.
        /// </summary>
        internal System.Drawing.RectangleF PageBox
        {
            get
            {
                System.Drawing.RectangleF rect = default(System.Drawing.RectangleF);
                System.Drawing.RectangleF basicRect = MediaBox;
                System.Drawing.RectangleF cropRect = CropBox;
                // An empty base rectangle means that entry was missing or unreadable, so the crop
                // rectangle is used for both sides of every comparison.
                if (basicRect.IsEmpty)
                    basicRect = cropRect;

                // Using Min means a crop rectangle larger than the base never makes the page
                // larger.
                rect.Width = Math.Min(basicRect.Width, cropRect.Width);
                rect.Height = Math.Min(basicRect.Height, cropRect.Height);

                // The origin is taken per axis and independently of the size, so the rectangle is
                // not clipped against the base rectangle's far edges.
                rect.X = SelectCoordinate(basicRect.X, cropRect.X);
                rect.Y = SelectCoordinate(basicRect.Y, cropRect.Y);

                return rect;
            }
        }

        /// <summary>
        /// Returns RectangleF.Empty when the entry is missing, is not an array, or cannot be read
        /// as four numbers.
        /// </summary>
        internal System.Drawing.RectangleF MediaBox
        {
            get
            {
                return ToRectangle(dictionary[StringLookup.GetString("ᧀ绁⥃ॅ࣯", 59756)] as PdfArray);
            }
        }

        /// <summary>
        /// Falls back to MediaBox when the crop entry is missing or unreadable. A stored array [0 0
        /// 0 0] also equals Empty, so it falls back too.
        /// </summary>
        internal System.Drawing.RectangleF CropBox
        {
            get
            {
                var rect = ToRectangle(dictionary[StringLookup.GetString("ᡄ纆⑐परٷहﭬ䅌ठ\u157b", 58362)] as PdfArray);
                if (rect != System.Drawing.RectangleF.Empty)
                    return rect;
                else
                    return MediaBox;
            }
        }

        /// <summary>
        /// Shrinks the current crop rectangle about its centre, removing xSpace in total
        /// horizontally and ySpace vertically, half from each side. Example: crop (0,0,600,800)
        /// with xSpace 20 and ySpace 40 gives left 10, right 590, width 580, top 20, bottom 780 and
        /// height 760. If either space is not smaller than the matching extent, the method returns
        /// and nothing changes. A negative space grows the box instead.
        /// </summary>
        public void SetCropBox(float xSpace, float ySpace)
        {
            var space = CropBox;
            float left = space.X;
            float top = space.Y;
            float right = space.Right;
            float bottom = space.Bottom;

            float newLeft, newTop, newRight, newBottom;
            float newWidth, newHeight;

            // Right is above left when the width is positive. The else branch handles reversed
            // coordinates, whose width is negative. Example: left 600, right 0, xSpace 20 gives
            // newLeft 590, newRight 10 and width -580, so the negative width is kept.
            if (right > left)
            {
                if (right - left > xSpace)
                {
                    newLeft = left + xSpace / 2;
                    newRight = right - xSpace / 2;
                    newWidth = newRight - newLeft;
                }
                else
                    return;
            }
            else
            {
                if (left - right > xSpace)
                {
                    newLeft = left - xSpace / 2;
                    newRight = right + xSpace / 2;
                    newWidth = newRight - newLeft;
                }
                else
                    return;
            }

            // Same test for the vertical axis, using Bottom = Y + Height.
            if (bottom > top)
            {
                if (bottom - top > ySpace)
                {
                    newTop = top + ySpace / 2;
                    newBottom = bottom - ySpace / 2;
                    newHeight = newBottom - newTop;
                }
                else
                    return;
            }
            else
            {
                if (top - bottom > ySpace)
                {
                    newTop = top - ySpace / 2;
                    newBottom = bottom + ySpace / 2;
                    newHeight = newBottom - newTop;
                }
                else
                    return;
            }

            // The shrunken rectangle goes through the rotation mapping of the RectangleF overload,
            // exactly like a rectangle passed in by a caller.
            SetCropBox(new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight));
        }

        /// <summary>
        /// Builds a RectangleF from the four values, so width and height are extents and not right
        /// and bottom coordinates.
        /// </summary>
        public void SetCropBox(float left, float top, float width, float height)
        {
            SetCropBox(new System.Drawing.RectangleF(left, top, width, height));
        }

        /// <summary>
        /// Treats cropRect as measured in the page's rotated view and converts it to unrotated page
        /// coordinates using the current crop rectangle's size, then stores it as [X Y Right
        /// Bottom]. For 90 and 270 degrees the width and height are swapped.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void SetCropBox(System.Drawing.RectangleF cropRect)
        {
            var space = CropBox;
            var effectiveRect = space;

            // A rotation value matching none of the cases leaves effectiveRect as the current crop
            // rectangle. That rectangle is written back unchanged and cropRect is ignored.
            switch (this.RotationAngle)
            {
                case RotationAngle.Rotate90:
                    {
                        // Example with crop height 792 and cropRect (10,20,100,50), so Right 110
                        // and Bottom 70: newLeft = 792 - 70 = 722, newTop = 10, width 50, height
                        // 100.
                        float newLeft = effectiveRect.Height - cropRect.Bottom;
                        float newTop = cropRect.Left;
                        float newWidth = cropRect.Bottom - cropRect.Top;
                        float newHeight = cropRect.Right - cropRect.Left;

                        effectiveRect = new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight);

                        break;
                    }
                // Mirrors the rectangle on both axes. With crop size 612x792 and cropRect
                // (10,20,100,50): newLeft = 612 - 110 = 502, newTop = 792 - 70 = 722, and the size
                // stays 100x50.
                case RotationAngle.Rotate180:
                    {
                        float newLeft = effectiveRect.Width - cropRect.Right;
                        float newTop = effectiveRect.Height - cropRect.Bottom;
                        float newWidth = cropRect.Right - cropRect.Left;
                        float newHeight = cropRect.Bottom - cropRect.Top;

                        effectiveRect = new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight);

                        break;
                    }
                // With crop width 612 and cropRect (10,20,100,50): newLeft = 20, newTop = 612 -
                // 110 = 502, width 50, height 100.
                case RotationAngle.Rotate270:
                    {
                        float newLeft = cropRect.Top;
                        float newTop = effectiveRect.Width - cropRect.Right;
                        // The doubled semicolon is an empty statement and has no effect.
                        float newWidth = cropRect.Bottom - cropRect.Top; ;
                        float newHeight = cropRect.Right - cropRect.Left;

                        effectiveRect = new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight);

                        break;
                    }
                // No rotation: the rectangle is kept as given. Right minus Left equals the
                // original Width.
                case RotationAngle.Rotate0:
                    {
                        float newLeft = cropRect.Left;
                        float newTop = cropRect.Top;
                        float newWidth = cropRect.Right - cropRect.Left;
                        float newHeight = cropRect.Bottom - cropRect.Top;

                        effectiveRect = new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight);

                        break;
                    }
                default:
                    break;
            }

            // RectangleToArray stores corners, so (722,10,50,100) is written as [722 10 772 110].
            this.dictionary.Set(StringLookup.GetString("㽙澛", 57902), RectangleToArray(effectiveRect));
        }

        /// <summary>
        /// Falls back to CropBox, which itself can fall back to MediaBox, when the entry is missing
        /// or all zero.
        /// </summary>
        internal System.Drawing.RectangleF BleedBox
        {
            get
            {
                var rect = ToRectangle(dictionary[StringLookup.GetString("㽔濚ⴾ硢ᑮᕰሲ⛴", 63558)] as PdfArray);
                if (rect != System.Drawing.RectangleF.Empty)
                    return rect;
                else
                    return CropBox;
            }
        }

        /// <summary>
        /// Works like SetCropBox(xSpace, ySpace), but the starting rectangle is the crop rectangle
        /// and not the current bleed rectangle. Repeated calls therefore do not shrink the box
        /// further.
        /// </summary>
        public void SetBleedBox(float xSpace, float ySpace)
        {
            var space = CropBox;
            float left = space.X;
            float top = space.Y;
            float right = space.Right;
            float bottom = space.Bottom;

            float newLeft, newTop, newRight, newBottom;
            float newWidth, newHeight;

            // Handles positive and reversed widths in the same way as the crop-box version.
            if (right > left)
            {
                if (right - left > xSpace)
                {
                    newLeft = left + xSpace / 2;
                    newRight = right - xSpace / 2;
                    newWidth = newRight - newLeft;
                }
                else
                    return;
            }
            else
            {
                if (left - right > xSpace)
                {
                    newLeft = left - xSpace / 2;
                    newRight = right + xSpace / 2;
                    newWidth = newRight - newLeft;
                }
                else
                    return;
            }

            // Vertical pass. The method returns without writing anything if ySpace is not smaller
            // than the height.
            if (bottom > top)
            {
                if (bottom - top > ySpace)
                {
                    newTop = top + ySpace / 2;
                    newBottom = bottom - ySpace / 2;
                    newHeight = newBottom - newTop;
                }
                else
                    return;
            }
            else
            {
                if (top - bottom > ySpace)
                {
                    newTop = top - ySpace / 2;
                    newBottom = bottom + ySpace / 2;
                    newHeight = newBottom - newTop;
                }
                else
                    return;
            }

            // Sends the result through the rotation mapping of the RectangleF overload.
            SetBleedBox(new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight));
        }

        /// <summary>
        /// Converts left/top/width/height into a RectangleF for the overload below.
        /// </summary>
        public void SetBleedBox(float left, float top, float width, float height)
        {
            SetBleedBox(new System.Drawing.RectangleF(left, top, width, height));
        }

        /// <summary>
        /// Uses the same rotation mapping as SetCropBox. The page size used for mirroring is the
        /// crop rectangle's, not the bleed rectangle's.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void SetBleedBox(System.Drawing.RectangleF bleedRect)
        {
            var space = CropBox;
            var effectiveRect = space;

            // An unrecognised rotation stores the crop rectangle as the bleed rectangle.
            switch (this.RotationAngle)
            {
                case RotationAngle.Rotate90:
                    {
                        float newLeft = effectiveRect.Height - bleedRect.Bottom;
                        float newTop = bleedRect.Left;
                        float newWidth = bleedRect.Bottom - bleedRect.Top;
                        float newHeight = bleedRect.Right - bleedRect.Left;

                        effectiveRect = new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight);

                        break;
                    }
                case RotationAngle.Rotate180:
                    {
                        float newLeft = effectiveRect.Width - bleedRect.Right;
                        float newTop = effectiveRect.Height - bleedRect.Bottom;
                        float newWidth = bleedRect.Right - bleedRect.Left;
                        float newHeight = bleedRect.Bottom - bleedRect.Top;

                        effectiveRect = new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight);

                        break;
                    }
                case RotationAngle.Rotate270:
                    {
                        float newLeft = bleedRect.Top;
                        float newTop = effectiveRect.Width - bleedRect.Right;
                        float newWidth = bleedRect.Bottom - bleedRect.Top; ;
                        float newHeight = bleedRect.Right - bleedRect.Left;

                        effectiveRect = new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight);

                        break;
                    }
                case RotationAngle.Rotate0:
                    {
                        float newLeft = bleedRect.Left;
                        float newTop = bleedRect.Top;
                        float newWidth = bleedRect.Right - bleedRect.Left;
                        float newHeight = bleedRect.Bottom - bleedRect.Top;

                        effectiveRect = new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight);
                        break;
                    }
                default:
                    break;
            }

            // Stored as [X Y Right Bottom] under the bleed key.
            this.dictionary.Set(StringLookup.GetString("㽙濛ⵟࣳॺ꥽厬ॺไ", 63395), RectangleToArray(effectiveRect));
        }

        /// <summary>
        /// Falls back to CropBox when the trim entry is missing or decodes to an all-zero
        /// rectangle.
        /// </summary>
        internal System.Drawing.RectangleF TrimBox
        {
            get
            {
                var rect = ToRectangle(dictionary[StringLookup.GetString("ᩌ绖Ⅎ\u1070\u0721ॠ", 58140)] as PdfArray);
                if (rect != System.Drawing.RectangleF.Empty)
                    return rect;
                else
                    return CropBox;
            }
        }

        /// <summary>
        /// Shrinks the crop rectangle, not the trim rectangle, symmetrically by xSpace and ySpace.
        /// Nothing is written when either space is too large for its axis.
        /// </summary>
        public void SetTrimBox(float xSpace, float ySpace)
        {
            var space = CropBox;
            float left = space.X;
            float top = space.Y;
            float right = space.Right;
            float bottom = space.Bottom;

            float newLeft, newTop, newRight, newBottom;
            float newWidth, newHeight;

            // Either ordering of the horizontal coordinates is accepted; reversed coordinates
            // produce a negative width.
            if (right > left)
            {
                if (right - left > xSpace)
                {
                    newLeft = left + xSpace / 2;
                    newRight = right - xSpace / 2;
                    newWidth = newRight - newLeft;
                }
                else
                    return;
            }
            else
            {
                if (left - right > xSpace)
                {
                    newLeft = left - xSpace / 2;
                    newRight = right + xSpace / 2;
                    newWidth = newRight - newLeft;
                }
                else
                    return;
            }

            // Vertical pass with the same early return.
            if (bottom > top)
            {
                if (bottom - top > ySpace)
                {
                    newTop = top + ySpace / 2;
                    newBottom = bottom - ySpace / 2;
                    newHeight = newBottom - newTop;
                }
                else
                    return;
            }
            else
            {
                if (top - bottom > ySpace)
                {
                    newTop = top - ySpace / 2;
                    newBottom = bottom + ySpace / 2;
                    newHeight = newBottom - newTop;
                }
                else
                    return;
            }

            // The rotation mapping in the RectangleF overload still applies.
            SetTrimBox(new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight));
        }

        /// <summary>
        /// Extent-based overload kept visible to COM.
        /// </summary>
        public void SetTrimBox(float left, float top, float width, float height)
        {
            SetTrimBox(new System.Drawing.RectangleF(left, top, width, height));
        }

        /// <summary>
        /// Applies the rotation transform shown in SetCropBox to trimRect, using the crop
        /// rectangle's width and height for mirroring.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void SetTrimBox(System.Drawing.RectangleF trimRect)
        {
            var space = CropBox;
            var effectiveRect = space;

            // With an unmatched rotation the crop rectangle is stored under the trim key.
            switch (this.RotationAngle)
            {
                case RotationAngle.Rotate90:
                    {
                        float newLeft = effectiveRect.Height - trimRect.Bottom;
                        float newTop = trimRect.Left;
                        float newWidth = trimRect.Bottom - trimRect.Top;
                        float newHeight = trimRect.Right - trimRect.Left;

                        effectiveRect = new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight);

                        break;
                    }
                case RotationAngle.Rotate180:
                    {
                        float newLeft = effectiveRect.Width - trimRect.Right;
                        float newTop = effectiveRect.Height - trimRect.Bottom;
                        float newWidth = trimRect.Right - trimRect.Left;
                        float newHeight = trimRect.Bottom - trimRect.Top;

                        effectiveRect = new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight);

                        break;
                    }
                case RotationAngle.Rotate270:
                    {
                        float newLeft = trimRect.Top;
                        float newTop = effectiveRect.Width - trimRect.Right;
                        float newWidth = trimRect.Bottom - trimRect.Top; ;
                        float newHeight = trimRect.Right - trimRect.Left;

                        effectiveRect = new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight);

                        break;
                    }
                case RotationAngle.Rotate0:
                    {
                        float newLeft = trimRect.Left;
                        float newTop = trimRect.Top;
                        float newWidth = trimRect.Right - trimRect.Left;
                        float newHeight = trimRect.Bottom - trimRect.Top;

                        effectiveRect = new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight);

                        break;
                    }
                default:
                    break;
            }

            // Writes the transformed rectangle as a corner array.
            this.dictionary.Set(StringLookup.GetString("㽕澈Ⅲ\u10d3\u0721", 58913), RectangleToArray(effectiveRect));
        }

        /// <summary>
        /// Falls back to CropBox when the art entry is absent or all zero.
        /// </summary>
        internal System.Drawing.RectangleF ArtBox
        {
            get
            {
                var rect = ToRectangle(dictionary[StringLookup.GetString("㽕濘ⵕ\u10c3\u0727", 62113)] as PdfArray);
                if (rect != System.Drawing.RectangleF.Empty)
                    return rect;
                else
                    return CropBox;
            }
        }

        /// <summary>
        /// Insets the crop rectangle by half of each space on every side. A space at least as large
        /// as the extent leaves the page unchanged.
        /// </summary>
        public void SetArtBox(float xSpace, float ySpace)
        {
            var space = CropBox;
            float left = space.X;
            float top = space.Y;
            float right = space.Right;
            float bottom = space.Bottom;

            float newLeft, newTop, newRight, newBottom;
            float newWidth, newHeight;

            // Horizontal pass. Reversed coordinates move the edges toward each other from the
            // other side.
            if (right > left)
            {
                if (right - left > xSpace)
                {
                    newLeft = left + xSpace / 2;
                    newRight = right - xSpace / 2;
                    newWidth = newRight - newLeft;
                }
                else
                    return;
            }
            else
            {
                if (left - right > xSpace)
                {
                    newLeft = left - xSpace / 2;
                    newRight = right + xSpace / 2;
                    newWidth = newRight - newLeft;
                }
                else
                    return;
            }

            // Vertical pass, mirroring the horizontal one.
            if (bottom > top)
            {
                if (bottom - top > ySpace)
                {
                    newTop = top + ySpace / 2;
                    newBottom = bottom - ySpace / 2;
                    newHeight = newBottom - newTop;
                }
                else
                    return;
            }
            else
            {
                if (top - bottom > ySpace)
                {
                    newTop = top - ySpace / 2;
                    newBottom = bottom + ySpace / 2;
                    newHeight = newBottom - newTop;
                }
                else
                    return;
            }

            // Passes through the rotation-aware overload like the other box setters.
            SetArtBox(new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight));
        }

        /// <summary>
        /// Builds the rectangle from extents and delegates.
        /// </summary>
        public void SetArtBox(float left, float top, float width, float height)
        {
            SetArtBox(new System.Drawing.RectangleF(left, top, width, height));
        }

        /// <summary>
        /// Same rotation handling as the other box setters. Mirroring uses the crop rectangle's
        /// size.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void SetArtBox(System.Drawing.RectangleF artRect)
        {
            var space = CropBox;
            var effectiveRect = space;

            // Unmatched rotation stores the current crop rectangle under the art key.
            switch (this.RotationAngle)
            {
                case RotationAngle.Rotate90:
                    {
                        float newLeft = effectiveRect.Height - artRect.Bottom;
                        float newTop = artRect.Left;
                        float newWidth = artRect.Bottom - artRect.Top;
                        float newHeight = artRect.Right - artRect.Left;

                        effectiveRect = new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight);

                        break;
                    }
                case RotationAngle.Rotate180:
                    {
                        float newLeft = effectiveRect.Width - artRect.Right;
                        float newTop = effectiveRect.Height - artRect.Bottom;
                        float newWidth = artRect.Right - artRect.Left;
                        float newHeight = artRect.Bottom - artRect.Top;

                        effectiveRect = new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight);

                        break;
                    }
                case RotationAngle.Rotate270:
                    {
                        float newLeft = artRect.Top;
                        float newTop = effectiveRect.Width - artRect.Right;
                        float newWidth = artRect.Bottom - artRect.Top; ;
                        float newHeight = artRect.Right - artRect.Left;

                        effectiveRect = new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight);

                        break;
                    }
                case RotationAngle.Rotate0:
                    {
                        float newLeft = artRect.Left;
                        float newTop = artRect.Top;
                        float newWidth = artRect.Right - artRect.Left;
                        float newHeight = artRect.Bottom - artRect.Top;

                        effectiveRect = new System.Drawing.RectangleF(newLeft, newTop, newWidth, newHeight);
                        break;
                    }
                default:
                    break;
            }

            // Stored as [X Y Right Bottom].
            this.dictionary.Set(StringLookup.GetString("㽌潌", 58828), RectangleToArray(effectiveRect));
        }

        /// <summary>
        /// Loaded lazily. Reading it when no settings entry exists creates one and stores it in the
        /// page dictionary.
        /// </summary>
        internal UserSettings PageState
        {
            get
            {
                if (pageState == null)
                {
                    LoadPageState();
                }

                return pageState;
            }
        }

        /// <summary>
        /// Starts as a new GUID string per instance. CreateCopy and CopyLinkAnnotationToNewPage
        /// overwrite the target page's value with the source's, so related pages share one id.
        /// </summary>
        internal string UniqueId
        {
            get
            {
                return uniqueId;
            }
        }
        string uniqueId = Guid.NewGuid().ToString();
        /// <summary>
        /// The single backing store. Every getter reads from it and every setter writes to it, and
        /// the cached fields below are derived from it.
        /// </summary>
        private readonly PdfDictionary2 dictionary;
        /// <summary>
        /// Null for pages built by the public constructors until CreateCopy assigns one. The
        /// internal constructor sets it directly.
        /// </summary>
        private IDocumentAccessor document;
        /// <summary>
        /// These fields are caches filled on first access. Null means either not yet loaded or not
        /// present in the dictionary.
        /// </summary>
        private Action onOpened;
        private Action onClosed;
        private AcroFormState resources;
        private Image thumbnail;
        private Canvas canvas;
        private AnnotationCollections annotations;
        private UserSettings pageState;

        /// <summary>
        /// Returns the live dictionary. Changes made through it are seen by later reads, except for
        /// objects already cached in the fields.
        /// </summary>
        internal PdfDictionary2 GetPageDictionary()
        {
            return dictionary;
        }

        /// <summary>
        /// A page with no document yet is adopted by nm and returned as the same instance. A page
        /// that already has a document is deep-copied through DictionaryCopier into a new Page
        /// bound to nm, with annotations cloned and actions re-assigned.
        /// </summary>
        internal Page CreateCopy(IDocumentAccessor nm)
        {
            if (document == null)
            {
                // First binding: pass the document on to whatever is already cached or stored, so
                // that actions, annotations and form fields refer to nm.
                document = nm;

                // Only actions that were already loaded get the document. An action never read
                // stays unloaded and is created later with the new document by LoadAction.
                if (onClosed != null)
                    onClosed.PropagateDocument(nm);
                if (onOpened != null)
                    onOpened.PropagateDocument(nm);

                // Checks for the annotation array before touching Annotations, because reading
                // that property on a page without one creates and inserts an empty array.
                if (dictionary[StringLookup.GetString("㽔澐Ⅴῳ\u071e", 61764)] is PdfArray)
                {
                    for (int i = 0; i < Annotations.Count; i++)
                    {
                        Annotations[i].SetDocument(nm);
                        // Field annotations are registered with the document as well as being
                        // re-bound.
                        if (Annotations[i] is Field)
                            document.AddField(Annotations[i] as Field);
                    }
                }

                // The caller receives this same object, not a copy.
                return this;
            }
            else
            {
                // This local shadows the field, so the source page's dictionary is reached through
                // this.dictionary on the next lines.
                PdfDictionary2 dictionary = DictionaryCopier.CopyDictionary(GetPageDictionary());
                Page page = new Page(dictionary, nm);
                if (this.dictionary[StringLookup.GetString("㽔澐Ⅴῳ\u071e", 61764)] is PdfArray)
                    page.Annotations = Annotations.CloneForPage(nm, this);

                // Reads the properties rather than the fields, so stored actions are loaded from
                // the source first. The copy's setter then stores a CloneFor copy bound to nm.
                if (OnClosed != null)
                {
                    page.OnClosed = OnClosed;
                }
                if (OnOpened != null)
                {
                    page.OnOpened = OnOpened;
                }

                // The copy shares the source page's id instead of keeping its own new GUID.
                page.uniqueId = uniqueId;

                return page;
            }
        }

        #region Size
        /// <summary>
        /// Sizes are taken as raw units with the origin at 0,0, so Page(612, 792) stores [0 0 612
        /// 792]. A value of zero or less throws ArgumentOutOfRangeException before any dictionary
        /// is created.
        /// </summary>
        public Page(float width, float height)
        {
            if (width <= 0)
                throw new System.ArgumentOutOfRangeException(StringLookup.GetString("㼜満ⴢࣦऒম㽮幄प\ua8b6受ऒॊ\uaed8疎でɲ㽄弒ld膠呂ⓔ肒肆的C　", 57448));
            if (height <= 0)
                throw new System.ArgumentOutOfRangeException(StringLookup.GetString("㼐溋ⴧྯॳ\ua920ऒꥼऎ杒हイ隆呆醸ʪ⽕㬒幜㜔逖鼄ࣔ戮⤁㈧৸㍐㬙ﶏ搌࿎礑頏ࣅ\u2bc8", 62895));

            // A fresh dictionary with a type entry; the page has no document until CreateCopy.
            this.dictionary = new PdfDictionary2();
            this.dictionary.Set(StringLookup.GetString("〪尠堢ښൢ娤刦壨塪鑬䱮ʰ㤲歴Ἶ㙸玺㑼䍾䑠㵂慄慆㽰路慒㹔㩖盘疚歜ʢ", 61730), new PdfName2(StringLookup.GetString("㈪廠填ᴲ渴漶崸派ƪ襬䍮봰㻲", 59640)));

            this.dictionary.Set(StringLookup.GetString("⼪庠唢㱲㶴", 62032), CreateRectangleArray(0, 0, width, height));

            Watermarks = new WatermarkCollection();
        }

        /// <summary>
        /// Converts width and height to 72-per-inch units before storing. Examples: 8.5 Inch gives
        /// 612; 210 Millimeter gives 210 / 25.4 * 72 ≈ 595.28; 96 Pixel96DPI gives 72; 1440 Twip
        /// gives 72.
        /// </summary>
        public Page(float width, float height, UnitOfMeasure units)
        {
            // Validation happens before conversion, so only the sign of the raw input matters.
            if (width <= 0)
                throw new System.ArgumentOutOfRangeException(StringLookup.GetString("㼺並", 63390));
            if (height <= 0)
                throw new System.ArgumentOutOfRangeException(StringLookup.GetString("㼺並堢㱲ㇴ䱶珸Ⱥ熼䉾ށ褂ૄ킆᳈", 63058));

            float realWidth, realHeight;
            switch (units)
            {
                case UnitOfMeasure.Inch:
                    realWidth = width * 72f;
                    realHeight = height * 72f;
                    break;
                case UnitOfMeasure.Millimeter:
                    realWidth = width / 25.4f * 72f;
                    realHeight = height / 25.4f * 72f;
                    break;
                case UnitOfMeasure.Centimeter:
                    realWidth = width / 2.54f * 72f;
                    realHeight = height / 2.54f * 72f;
                    break;
                case UnitOfMeasure.Pixel96DPI:
                    realWidth = width / 96.0f * 72f;
                    realHeight = height / 96.0f * 72f;
                    break;
                case UnitOfMeasure.Pixel120DPI:
                    realWidth = width / 120.0f * 72f;
                    realHeight = height / 120.0f * 72f;
                    break;
                // Twips are divided by 20 directly, which is the same as dividing by 1440 per inch
                // and multiplying by 72.
                case UnitOfMeasure.Twip:
                    realWidth = width / 20.0f;
                    realHeight = height / 20.0f;
                    break;
                // Document units are treated as 300 per inch, so 300 becomes 72.
                case UnitOfMeasure.Document:
                    realWidth = width / 300.0f * 72f;
                    realHeight = height / 300.0f * 72f;
                    break;
                // Any other unit is used without conversion.
                default:
                    realWidth = width;
                    realHeight = height;
                    break;
            }
            this.dictionary = new PdfDictionary2();
            this.dictionary.Set(StringLookup.GetString("⶘〪尠堢ښ䬨椪崬差廰漲ᘴ☶", 60637), new PdfName2(StringLookup.GetString("碘㼚㫜㘞漠", 59550)));
            this.dictionary.Set(StringLookup.GetString("帘㼜庠唢㱲㶴", 57526), CreateRectangleArray(0, 0, realWidth, realHeight));

            Watermarks = new WatermarkCollection();
        }

        /// <summary>
        /// The rectangle comes from PaperSizes for the format and orientation and is stored as
        /// corners. No size validation is done here.
        /// </summary>
        public Page(PaperFormat format, PaperOrientation orientation)
        {
            this.dictionary = new PdfDictionary2();
            this.dictionary.Set(StringLookup.GetString("➢帤度戨", 61878), new PdfName2(StringLookup.GetString("⼢隤度戨堪㷬伮椰หवᏲ㭴₶◸Ἲᔼ", 62682)));
            this.dictionary.Set(StringLookup.GetString("⬢㻤度唨", 57363), RectangleToArray(PaperSizes.GetRect(format, orientation)));

            Watermarks = new WatermarkCollection();
        }

        /// <summary>
        /// Defaults the orientation to portrait.
        /// </summary>
        public Page(PaperFormat format) 
            : this(format, PaperOrientation.Portrait)
        {
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Wraps an existing dictionary without copying it. Because document is set, a later
        /// CreateCopy takes the deep-copy branch.
        /// </summary>
        internal Page(PdfDictionary2 dict, IDocumentAccessor nm)
        {
            this.dictionary = dict;
            this.document = nm;

            Watermarks = new WatermarkCollection();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Runs TextExtractor on the content entry with the page resources. Any exception yields an
        /// empty string, so a failure looks the same as a page without text. Evaluating Resources
        /// may add an empty resource dictionary to the page.
        /// </summary>
        public string GetText()
        {
            try
            {
                return TextExtractor.ExtractText(this.dictionary[StringLookup.GetString("⾔紦⭨ᓪ、餮耰\\uenf2⎴", 59278)], Resources);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Builds a new content stream "q\n&lt;content&gt;\nQ" from the page's content and wraps it
        /// in a GraphicsTemplate that shares this page's Resources and current Width and Height.
        /// When the content entry is neither a stream nor an array, the template holds only "q\nQ".
        /// </summary>
        public GraphicsTemplate SaveAsTemplate()
        {
            var ms = new System.IO.MemoryStream();
            ms.WriteByte((byte)'q');
            ms.WriteByte(0xA);

            // One buffer is reused for every stream copy.
            var buff = new byte[4096];

            var co = dictionary[StringLookup.GetString("⾂紜⵷૙ã栭ฮຟ道൛䌨㳪ư禬囮ɰ箲矴㙶㙸猺蒼ɾ", 62357)];
            // A single content stream is copied after its filters are applied, followed by a
            // newline so the next operator stays separate.
            if (co is PdfStream)
            {
                CopyStream(co as PdfStream, buff, ms);
                ms.WriteByte(0xA);
            }
            else if (co is PdfArray)
            {
                // For an array, each part is copied in order. Entries that are not PdfStream
                // become null and are skipped by CopyStream but still add a newline.
                var array = co as PdfArray;
                for (var ind = 0; ind < array.Count; ind++)
                {
                    CopyStream(array[ind] as PdfStream, buff, ms);
                    ms.WriteByte(0xA);
                }

            }
            // The closing Q matches the opening q written at the start.
            ms.WriteByte((byte)'Q');

            var res = new GraphicsTemplate(ms, Resources, Width, Height);

            return res;
        }

        /// <summary>
        /// Copies every link annotation to destPage, scaled from this page's size into the target
        /// rectangle pLeft/pTop/pWidth/pHeight and transformed for pAngle. Each source annotation's
        /// geometry is restored after Add. Example: a 612x792 page with pWidth 306 and pHeight 396
        /// gives kW = kH = 0.5. A link at (100,200,50,20) with pLeft 10 and pTop 20 gives tlx 60,
        /// tly 120, brx 85 and bry 130.
        /// </summary>
        public void CopyLinkAnnotationToNewPage(Page destPage, float pLeft, float pTop, float pWidth, float pHeight, RotationAngle pAngle = RotationAngle.Rotate0)
        {
            // destPage is checked before any annotation is touched.
            if (destPage == null)
            {
                throw new PDFException(StringLookup.GetString("⾖生堲㺴嶶宸ᶺ浼ᶾ舀㿂", 60616));
            }
            // Non-positive target sizes would make the scale factors zero or negative, so they are
            // refused.
            if (pWidth <= 0 || pHeight <= 0)
            {
                throw new PDFException(StringLookup.GetString("➟䴡⩣启䀧ㆩ㡫侭렯╱ᱳᕵ⵷⑹ᏻ㉽㩿㈁ᔃ㙅⁇", 62081));
            }

            // Enumerating Annotations may insert an empty annotation array into this page when it
            // had none.
            foreach (Annotation annotation in this.Annotations)
            {
                if (annotation is LinkAnnotation)
                {
                    var beforeX = annotation.Left;
                    var beforeY = annotation.Top;
                    var beforeW = annotation.Width;
                    var beforeH = annotation.Height;

                    // The scale factors come from this page's PageBox size, not from destPage.
                    var kW = pWidth / Width;
                    var kH = pHeight / Height;
                    float tlx = pLeft + (annotation.Left * kW);
                    float tly = pTop + (annotation.Top * kH);
                    float brx = tlx + (annotation.Width * kW);
                    float bry = tly + (annotation.Height * kH);

                    // Rotated cases mirror against this page's Width and Height. For Rotate90 the
                    // example gives Left = 792 - 130 = 662, Top 60, Width 10, Height 25.
                    switch (pAngle)
                    {
                        case RotationAngle.Rotate0:
                            annotation.Left = tlx;
                            annotation.Top = tly;
                            annotation.Width = brx - tlx;
                            annotation.Height = bry - tly;
                            break;
                        case RotationAngle.Rotate90:
                            annotation.Left = Height - bry;
                            annotation.Top = tlx;
                            annotation.Width = bry - tly;
                            annotation.Height = brx - tlx;
                            break;
                        case RotationAngle.Rotate180:
                            annotation.Left = Width - brx;
                            annotation.Top = Height - bry;
                            annotation.Width = brx - tlx;
                            annotation.Height = bry - tly;
                            break;
                        case RotationAngle.Rotate270:
                            annotation.Left = tly;
                            annotation.Top = Width - brx;
                            annotation.Width = bry - tly;
                            annotation.Height = brx - tlx;
                            break;
                        // Any other angle is treated like Rotate0.
                        default:
                            annotation.Left = tlx;
                            annotation.Top = tly;
                            annotation.Width = brx - tlx;
                            annotation.Height = bry - tly;
                            break;
                    }

                    // The annotation is added while it carries the transformed geometry. The
                    // following lines put the source values back.
                    destPage.Annotations.Add(annotation);
                    annotation.Left = beforeX;
                    annotation.Top = beforeY;
                    annotation.Width = beforeW;
                    annotation.Height = beforeH;
                }
            }

            // The destination page takes this page's id.
            if (this.uniqueId != null)
            {
                destPage.uniqueId = this.uniqueId;
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Inserts at index 0 a new stream holding "q" and a carriage return, so all existing
        /// content runs after a graphics-state save.
        /// </summary>
        private void AddSaveState(PdfArray array)
        {
            // Capacity 2 matches the two bytes written.
            var save = new System.IO.MemoryStream(2);
            save.WriteByte((byte)'q');
            save.WriteByte(0xD);
            var cont = new PdfStream(new PdfDictionary2(), save);
            array.Insert(0, cont);
        }

        /// <summary>
        /// Appends a stream "Q CR q CR Q". The first Q closes the q added by AddSaveState, and the
        /// following q/Q pair comes after the original content. The new Canvas is built over this
        /// same MemoryStream.
        /// </summary>
        private void AddRestoreState(PdfArray array)
        {
            var save = new System.IO.MemoryStream();
            save.WriteByte((byte)'Q');
            save.WriteByte(0xD);
            save.WriteByte((byte)'q');
            save.WriteByte(0xD);
            save.WriteByte((byte)'Q');

            var dict = new PdfDictionary2();
            var cont = new PdfStream(dict, save);
            array.Add(cont);

            // The canvas is sized to PageBox and reports edits through OnCanvasDataChanged. This
            // must run after AddSaveState so the saved state is already in place.
            this.canvas = new Canvas(save, Resources, PageBox);
            this.canvas.OwnerPage = this;
            canvas.DataChanged += new DataCallback(OnCanvasDataChanged);
        }

        /// <summary>
        /// Handles three shapes of content entry. For an array, the existing array gets a save
        /// stream at the front and a restore stream at the end. For a single stream, a new array
        /// [save, stream, restore] replaces it. For anything else, a new array with one "q CR Q"
        /// stream is created and the canvas is built over it.
        /// </summary>
        private void CreateCanvas()
        {
            var m_par = dictionary[StringLookup.GetString("⢢朤弦Ὲប", 57814)];
            if (m_par is PdfArray)
            {
                AddSaveState(m_par as PdfArray);
                AddRestoreState(m_par as PdfArray);
            }
            else
            {
                // A single stream cannot be prefixed in place, so it is moved into a new array
                // that replaces the entry.
                if (m_par is PdfStream)
                {
                    PdfArray arr = new PdfArray();
                    AddSaveState(arr);
                    arr.Add(m_par);
                    AddRestoreState(arr);

                    this.dictionary.Set(StringLookup.GetString("⢢朤弦Ὲប", 57814), arr);
                }
                else
                {
                    // No content exists, so no restore bracket is needed. The canvas writes into
                    // the sole stream.
                    PdfArray nw = new PdfArray();
                    PdfStream cn = new PdfStream();
                    var inMS = cn.GetStream();
                    inMS.WriteByte((byte)'q');
                    inMS.WriteByte(0xD);
                    inMS.WriteByte((byte)'Q');
                    nw.Add(cn);
                    this.dictionary.Set(StringLookup.GetString("⢢朤弦Ὲប", 57814), nw);

                    this.canvas = new Canvas(inMS, Resources, PageBox);
                    this.canvas.OwnerPage = this;
                    canvas.DataChanged += new DataCallback(OnCanvasDataChanged);
                }
            }
        }

        /// <summary>
        /// The first canvas change loads PageState, which may add a settings entry to the
        /// dictionary. AutoSave is then switched on.
        /// </summary>
        private void OnCanvasDataChanged(object se, ItemEventArgs ea)
        {
            this.PageState.ActiveItem = ea.Item;
            this.PageState.AutoSave = true;
        }

        /// <summary>
        /// The thumbnail field is set only when the entry is a PdfStream. Any other value leaves it
        /// null.
        /// </summary>
        private void LoadThumbnail()
        {
            var strm = this.dictionary[StringLookup.GetString("⢕末弧ῈᷲẴე㣱", 59569)] as PdfStream;
            if (strm != null)
            {
                this.thumbnail = new Image(strm);
            }
        }

        /// <summary>
        /// A missing or non-dictionary entry is replaced by a new AcroFormState whose Dictionary is
        /// stored in the page, so resources added later are kept with the page.
        /// </summary>
        private void LoadResources()
        {
            var res = this.dictionary[StringLookup.GetString("⢕机弨῎ͳᷲḺფ㢪", 59395)] as PdfDictionary2;
            if (res == null)
            {
                this.resources = new AcroFormState();
                this.dictionary.Set(StringLookup.GetString("⢕机弨῎ͳᷲḺფ㢪", 59395), this.resources.Dictionary);
            }
            else
            {
                this.resources = new AcroFormState(res);
            }
        }

        /// <summary>
        /// Wraps an existing array, or creates an empty collection and stores its array so that
        /// later additions land in the page dictionary.
        /// </summary>
        private void LoadAnnotations()
        {
            var dict = dictionary[StringLookup.GetString("⢌朰弶Ῠ", 59380)] as PdfArray;
            if (dict != null)
            {
                this.annotations = new AnnotationCollections(dict, document, this);
            }
            else
            {
                this.annotations = new AnnotationCollections(this.document, this);
                this.dictionary.Set(StringLookup.GetString("⢌朰弶Ῠ", 59380), this.annotations.GetAnnotationArray());
            }
        }

        /// <summary>
        /// A missing settings entry is replaced by a new UserSettings whose store is put into the
        /// dictionary. An existing entry is wrapped.
        /// </summary>
        private void LoadPageState()
        {
            var dict = dictionary[StringLookup.GetString("⢅朴弸Ὄὸ", 61824)] as PdfDictionary2;
            if (this.pageState == null)
            {
                if (dict == null)
                {
                    this.pageState = new UserSettings();
                    this.dictionary.Set(StringLookup.GetString("⢅朴弸Ὄὸ", 61824), this.pageState.GetStore());
                }
                else
                {
                    this.pageState = new UserSettings(dict);
                }
            }
        }

        /// <summary>
        /// Keeps PageBox's left and top and replaces only the width. Example: PageBox (0,0,612,792)
        /// and value 500 give [0 0 500 792]. The array under the first key is replaced if it
        /// exists; otherwise the second key is written. An existing canvas is resized to the new
        /// PageBox.
        /// </summary>
        private void SetWidth(float value)
        {
            var rect = this.PageBox;

            if (dictionary[StringLookup.GetString("⢑朡弮Υ̓̀ᷩẻჀ㣤", 59484)] is PdfArray)
            {
                this.dictionary.Set(StringLookup.GetString("⢑朡弮Υ̓̀ᷩẻჀ㣤", 59484), CreateRectangleArray(rect.Left, rect.Top, value, rect.Height));
            }
            else
            {
                this.dictionary.Set(StringLookup.GetString("⧑Ⅾ䰸Ѽ", 62178), CreateRectangleArray(rect.Left, rect.Top, value, rect.Height));
            }

            if (this.canvas != null)
            {
                canvas.Resize(this.PageBox);
            }
        }

        /// <summary>
        /// Keeps the bottom edge: Y becomes Bottom - value. Example: PageBox (0,0,612,792) and
        /// value 500 give Y 292 and the array [0 292 612 792]. The existing canvas is resized
        /// afterwards.
        /// </summary>
        private void SetHeight(float value)
        {
            var rect = this.PageBox;

            if (dictionary[StringLookup.GetString("⣑Ⅶ䰰Ѻ瞼ᛒ", 61550)] is PdfArray)
            {
                this.dictionary.Set(StringLookup.GetString("⣑Ⅶ䰰Ѻ瞼ᛒ", 61550), CreateRectangleArray(rect.Left, rect.Bottom - value, rect.Width, value));
            }
            else
            {
                this.dictionary.Set(StringLookup.GetString("⫑Ⅷ䰱ѽ瞦ᛑⱎψ", 63547), CreateRectangleArray(rect.Left, rect.Bottom - value, rect.Width, value));
            }

            if (this.canvas != null)
            {
                canvas.Resize(this.PageBox);
            }
        }

        /// <summary>
        /// Reads [x1 y1 x2 y2] as RectangleF(x1, y1, x2 - x1, y2 - y1), so [612 0 0 792] gives
        /// width -612. A null array, fewer than four items or a non-number item all yield
        /// RectangleF.Empty, because the failed cast or index is caught.
        /// </summary>
        static System.Drawing.RectangleF ToRectangle(PdfArray rect)
        {
            if (rect == null)
            {
                return System.Drawing.RectangleF.Empty;
            }

            try
            {
                float x1 = (float)(rect[0] as PdfNumber).GetValue();
                float y1 = (float)(rect[1] as PdfNumber).GetValue();
                float x2 = (float)(rect[2] as PdfNumber).GetValue();
                float y2 = (float)(rect[3] as PdfNumber).GetValue();

                return new System.Drawing.RectangleF(x1, y1, x2 - x1, y2 - y1);
            }
            catch
            {
                return System.Drawing.RectangleF.Empty;
            }
        }

        /// <summary>
        /// Stores left, top, left + width and top + height, for example (10,20,100,50) as [10 20
        /// 110 70].
        /// </summary>
        static PdfArray CreateRectangleArray(float left, float top, float width, float height)
        {
            PdfArray res = new PdfArray();
            res.Add(new PdfNumber(left));
            res.Add(new PdfNumber(top));
            res.Add(new PdfNumber(left + width));
            res.Add(new PdfNumber(top + height));

            return res;
        }

        /// <summary>
        /// Stores X, Y, Right and Bottom, the inverse of ToRectangle for any array that has four
        /// numbers.
        /// </summary>
        static PdfArray RectangleToArray(System.Drawing.RectangleF rect)
        {
            PdfArray res = new PdfArray();
            res.Add(new PdfNumber(rect.X));
            res.Add(new PdfNumber(rect.Y));
            res.Add(new PdfNumber(rect.Right));
            res.Add(new PdfNumber(rect.Bottom));

            return res;
        }
        /// <summary>
        /// Looks up the page's action dictionary and then the entry under key. When both exist, an
        /// Action is created for this page's document and cached through AssignAction. Otherwise
        /// the cache stays null.
        /// </summary>
        private void LoadAction(string key)
        {
            var action = dictionary[StringLookup.GetString("⡓朩弥὎ᷠẼ", 63339)] as PdfDictionary2;
            if (action != null)
            {
                var res = action[key] as PdfDictionary2;
                if (res != null)
                {
                    AssignAction(Action.Create(res, document), key);
                }
            }
        }
        /// <summary>
        /// A non-null action creates the container dictionary if needed. The value cached and
        /// stored under key is the one CloneFor returns, not the argument. A null action clears the
        /// cache and removes key, and deletes the container once it is empty.
        /// </summary>
        private void SetAction(Action action, string key)
        {
            if (action != null)
            {
                if ((dictionary[StringLookup.GetString("⢇本弾Ὄᷝᷯૈ", 61294)] as PdfDictionary2) == null)
                {
                    dictionary.Set(StringLookup.GetString("⢇本弾Ὄᷝᷯૈ", 61294), new PdfDictionary2());
                }

                // The clone is bound to this page's document, which is null for a page not yet
                // passed to CreateCopy.
                var d = action.CloneFor(document);

                AssignAction(d, key);

                ((dictionary[StringLookup.GetString("⢇本弾Ὄᷝᷯૈ", 61294)]) as PdfDictionary2).Set(key, d.GetDictionary());
            }
            else
            {
                AssignAction(null, key);

                if (dictionary[StringLookup.GetString("⢇本弾Ὄᷝᷯૈ", 61294)] is PdfDictionary2)
                {
                    (dictionary[StringLookup.GetString("⢇本弾Ὄᷝᷯૈ", 61294)] as PdfDictionary2).Remove(key);
                    if ((dictionary[StringLookup.GetString("⢇本弾Ὄᷝᷯૈ", 61294)] as PdfDictionary2).Count == 0)
                        dictionary.Remove(StringLookup.GetString("⢇本弾Ὄᷝᷯૈ", 61294));
                }
            }
        }

        /// <summary>
        /// Only the two keys matched here update a cached field. Any other key is ignored.
        /// </summary>
        private void AssignAction(Action action, string key)
        {
            if (key == StringLookup.GetString("抆恄戆侈", 59806))
            {
                onOpened = action;
            }
            else if (key == StringLookup.GetString("挆恄戆愈", 60502))
            {
                onClosed = action;
            }
        }

        /// <summary>
        /// When both values have the same sign the larger one is returned; when the signs differ
        /// the non-negative one is returned. Examples: (0,10) gives 10, (-5,-2) gives -2, (-5,3)
        /// gives 3, and (0,-3) gives 0 through the second branch.
        /// </summary>
        private static float SelectCoordinate(float val1, float val2)
        {
            if (val1 >= 0 && val2 >= 0)
                return Math.Max(val1, val2);
            else if (val1 <= 0 && val2 <= 0)
                return Math.Max(val1, val2);
            else
            {
                if (val1 < 0)
                    return val2;
                else
                    return val1;
            }
        }

        /// <summary>
        /// Null streams are skipped. ApplyFilters runs before reading, and the position is reset to
        /// 0 so the whole stream is copied in chunks the size of buff.
        /// </summary>
        private void CopyStream(PdfStream form, byte[] buff, System.IO.Stream preAdd)
        {
            if (form != null)
            {
                form.ApplyFilters();
                var ms = form.GetStream();
                ms.Position = 0;
                int count;
                while ((count = ms.Read(buff, 0, buff.Length)) > 0)
                {
                    preAdd.Write(buff, 0, count);
                }
            }
        }
        #endregion
    }
}
