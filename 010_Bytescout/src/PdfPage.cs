/*
 * Wraps a single PDF page dictionary and exposes its geometry, content streams, resources,
 * annotations, form state and page actions. Most properties read or write entries of the readonly
 * dictionary. The editor, resources, annotations, content and form state are built lazily on first
 * access, and several loaders create and store a new entry when none exists, so merely reading a
 * property can change the dictionary. Page boxes are stored as four-number arrays and converted to
 * RectangleF by ToRectangle and ToArray. Duplicate either adopts a page that has no owning
 * document or copies its dictionary, annotations and actions into a new page for another document.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Public constructors start a fresh dictionary with no owning document, while the internal
/// constructor wraps an existing dictionary together with a PdfDocument2.
/// </summary>
internal class PdfPage
{
    /// <summary>
    /// Lazily built caches: each stays null until its property is first read, and then holds a
    /// wrapper built from, or stored into, the page dictionary.
    /// </summary>
    private ImageSaver content;
    private BoundingBox editor;
    private AcroFormManager resources;
    private AnnotationCollection annotations;
    private FormState formState;
    /// <summary>
    /// The page's own dictionary, which every box, action and resource accessor reads and writes;
    /// GetDictionary returns this same instance rather than a copy.
    /// </summary>
    private readonly PdfDictionary dictionary;
    /// <summary>
    /// Null for pages built by the public constructors; Duplicate assigns it when such a page is
    /// first placed into a document.
    /// </summary>
    private PdfDocument2 document;
    /// <summary>
    /// Cached page actions, filled by LoadAction on first read or by StoreAction; an absent action
    /// leaves the field null, so each later read looks it up again.
    /// </summary>
    private FormNode openAction, closeAction;

    /// <summary>
    /// Hidden from debugger views; every constructor sets it to a new GraphicsList.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private GraphicsList group;

    //
    // 摘要:
    //     Gets logical structure of the page.
    [ComVisible(false)]
    public ItemList<ImageSaver> ContentItems
    {
        // Reading this triggers LoadResources, which may add a new resources entry to the
        // dictionary when the page has none.
        get { return Resources.Widgets; }
    }

    //
    // 摘要:
    //     Gets or sets the width of the Page.
    public float Width
    {
        // Derived from Bounds, so it is the smaller of the MediaBox and CropBox widths.
        get { return Bounds.Width; }
        set
        {
            // Zero or negative widths are rejected before any box array is rewritten.
            if (value <= 0f)
            {
                throw new ArgumentException();
            }
            // ResizeWidth keeps the left edge, Y origin and height of Bounds and rewrites the box
            // arrays with the new width.
            ResizeWidth(value);
        }
    }

    //
    // 摘要:
    //     Gets or sets the height of the Page.
    public float Height
    {
        get { return Bounds.Height; }
        set
        {
            // Zero or negative heights are rejected before any box array is rewritten.
            if (value <= 0f)
            {
                throw new ArgumentException();
            }
            // ResizeHeight keeps the Bottom edge fixed and moves Y, so a page 792 high set to 500
            // ends up spanning Y 292 to 792.
            ResizeHeight(value);
        }
    }

    //
    // 摘要:
    //     Gets or sets the rotation value of the Page.
	public ShapeType Rotation
	{
		get
		{
			// The entry is passed as null when it is missing or is not a PdfNumber; PdfEnumMapper
			// decides which value that maps to.
			return PdfEnumMapper.NumberToPageRotation(dictionary[StringDecryptor.DecryptString("", 61122)] as PdfNumber);
		}
		set
		{
			// The set overwrites any existing entry, and the box setters below read this value to
			// choose their coordinate mapping.
			dictionary.Set(StringDecryptor.DecryptString("", 62348), PdfEnumMapper.PageRotationToNumber(value));
		}
	}

    //
    // 摘要:
    //     Gets the editor of the page content streams.
    public BoundingBox Editor
    {
        get
        {
            // The first read calls LoadEditor, which rewrites the contents entry into an array
            // with extra streams around the existing content, so merely reading Editor changes the
            // page dictionary.
            if (editor == null)
            {
                LoadEditor();
            }
            return editor;
        }
    }
    public AnnotationCollection Annotations
    {
        get
        {
            // LoadAnnotations wraps an existing array or creates an empty collection and stores
            // its nodes, so the dictionary holds the entry after the first read.
            if (annotations == null)
            {
                LoadAnnotations();
            }
            return annotations;
        }
        private set
        {
            annotations = value;
            // The new collection's nodes replace the dictionary entry; Duplicate uses this to
            // attach copied annotations to the new page.
            dictionary.Set(StringDecryptor.DecryptString("", 58950), value.GetNodes());
        }
    }

    public ImageSaver Content
    {
        get
        {
            // Stays null when the dictionary holds no PdfStream for this entry, and the load is
            // attempted again on every read.
            if (content == null)
            {
                LoadContent();
            }
            return content;
        }
        set
        {
            content = value;
            // Assigning null deletes the entry instead of storing a null value; otherwise the
            // wrapper's container is stored.
            if (content == null)
            {
                dictionary.Remove(StringDecryptor.DecryptString("", 62438));
            }
            else
            {
                dictionary.Set(StringDecryptor.DecryptString("", 62438), content.GetContainer());
            }
        }
    }
    public FormNode OpenAction
    {
        get
        {
            // An absent action leaves openAction null, so this lookup repeats on every read.
            if (openAction == null)
            {
                LoadAction(StringDecryptor.DecryptString("", 58070));
            }
            return openAction;
        }
        // StoreAction stores a copy made for this page's document, not the instance passed in;
        // null removes the action.
        set { StoreAction(value, StringDecryptor.DecryptString("", 59826)); }
    }
    public FormNode CloseAction
    {
        get
        {
            if (closeAction == null)
            {
                // Same lazy lookup as OpenAction, filling closeAction instead.
                LoadAction(StringDecryptor.DecryptString("", 58296));
            }
            return closeAction;
        }
        // As with OpenAction, null removes the entry and drops the surrounding action dictionary
        // once it becomes empty.
        set { StoreAction(value, StringDecryptor.DecryptString("", 62051)); }
    }
    public GraphicsList Group
	{
		get { return group; }
		private set { group = value; }
    }
    internal PageList PageLabel
    {
        // Write-only: stores whatever value.afnr() returns, overwriting any previous entry.
        set { dictionary.Set(StringDecryptor.DecryptString("", 62853), value.afnr()); }
    }

    //
    // 摘要:
    //     Gets shared resources provided for content streams.
    internal AcroFormManager Resources
    {
        get
        {
            if (resources == null)
            {
                // LoadResources stores a new resource dictionary when the page has none, so later
                // reads return the same object.
                LoadResources();
            }
            return resources;
        }
    }

    internal RectangleF Bounds
    {
        get
        {
            // Combines MediaBox and CropBox: width and height are the smaller of the two, and each
            // origin comes from PickOrigin. With MediaBox [0 0 612 792] and CropBox [10 10 600
            // 780] the result is X 10, Y 10, width 590, height 770.
            RectangleF bounds = default(RectangleF);
            RectangleF mediaBox = MediaBox, cropBox = CropBox;
            // CropBox already falls back to MediaBox, so when neither box is stored both are empty
            // and Bounds comes out all zero.
            if (MediaBox.IsEmpty) mediaBox = cropBox;
            bounds.Width = Math.Min(mediaBox.Width, cropBox.Width);
            bounds.Height = Math.Min(mediaBox.Height, cropBox.Height);
            bounds.X = PickOrigin(mediaBox.X, cropBox.X);
            bounds.Y = PickOrigin(mediaBox.Y, cropBox.Y);
            return bounds;
        }
    }

    internal RectangleF MediaBox
    {
        // A missing or malformed array becomes RectangleF.Empty through ToRectangle.
        get { return ToRectangle(dictionary[StringDecryptor.DecryptString("", 62757)] as PdfArray); }
    }
    internal RectangleF CropBox
    {
        get
        {
            RectangleF stored = ToRectangle(dictionary[StringDecryptor.DecryptString("", 58929)] as PdfArray);
            RectangleF box = stored;
            // An absent entry and a stored [0 0 0 0] both produce RectangleF.Empty, so either case
            // falls back to MediaBox.
            if (box == RectangleF.Empty)
            {
                return MediaBox;
            }
            return box;
        }
    }

    //
    // 摘要:
    //     Shrinks the Page CropBox to make narrower the visible area of the PDF page.
    // 参数:
    //   width:
    //     Width of visible area.
    //
    //   height:
    //     Height of visible area.
    public void CenterCropBox(float width, float height)
    {
        // Starts from the current CropBox and trims width/2 from each horizontal side and height/2
        // from each vertical side, so the remaining size is the old span minus the argument: a
        // CropBox 0 to 600 with width 100 becomes 50 to 550, 500 wide.
        RectangleF box = CropBox;
        float left = box.X, top = box.Y;
        float right = box.Right, bottom = box.Bottom;
        float newLeft, newTop, newRight, newBottom, newWidth, newHeight;
        // Both coordinate orders are handled; when right lies below left the trimmed box keeps
        // that reversed order and its width comes out negative.
        if (right > left)
        {
            float span = right - left;
            // If the span is not larger than the argument the method returns without writing
            // anything, and the vertical check does the same, so both spans must pass for any
            // change.
            if (span > width)
            {
                newLeft = left + width / 2f;
                newRight = right - width / 2f;
                newWidth = newRight - newLeft;
            }
            else return;
        }
        else
        {
            float span = left - right;
            if (span > width)
            {
                newLeft = left - width / 2f;
                newRight = right + width / 2f;
                newWidth = newRight - newLeft;
            }
            else return;
        }
        if (bottom > top)
        {
            float span = bottom - top;
            if (span > height)
            {
                newTop = top + height / 2f;
                newBottom = bottom - height / 2f;
                newHeight = newBottom - newTop;
            }
            else return;
        }
        else
        {
            float span = top - bottom;
            if (span > height)
            {
                newTop = top - height / 2f;
                newBottom = bottom + height / 2f;
                newHeight = newBottom - newTop;
            }
            else return;
        }
        // SetCropBox then remaps this rectangle according to Rotation before storing it.
        SetCropBox(new RectangleF(newLeft, newTop, newWidth, newHeight));
    }
    //
    // 摘要:
    //     Shrinks the Page CropBox to make narrower the visible area of the PDF page.
    // 参数:
    //   left:
    //     Distance between left Page border and visible Page area.
    //
    //   bottom:
    //     Distance between bottom Page border and visible Page area.
    //
    //   width:
    //     Width of visible area.
    //
    //   height:
    //     Height of visible area.
    public void SetCropBox(float left, float bottom, float width, float height) { SetCropBox(new RectangleF(left, bottom, width, height)); }
    //
    // 摘要:
    //     Shrinks the Page CropBox to make narrower the visible area of the PDF page.
    // 参数:
    //   cropbox:
    //     New visible Page area.
    [ComVisible(false)]
    public void SetCropBox(RectangleF cropbox)
    {
        // Every coordinate starts from the current CropBox, so a Rotation value outside the four
        // cases stores the existing box unchanged.
        RectangleF current = CropBox;
        float left = current.Left, top = current.Top, width = current.Width, height = current.Height;
        // For 90 and 270 the axes swap: the stored width comes from the caller's vertical extent
        // and the stored height from its horizontal extent.
        switch (Rotation)
        {
            case ShapeType.Rotate0:
                left = cropbox.Left; top = cropbox.Top; width = cropbox.Right - cropbox.Left; height = cropbox.Bottom - cropbox.Top; break;
            case ShapeType.Rotate90:
                left = current.Height - cropbox.Bottom; top = cropbox.Left; width = cropbox.Bottom - cropbox.Top; height = cropbox.Right - cropbox.Left; break;
            // Rotate180 mirrors both axes against the CropBox size: with a 612 by 792 CropBox, a
            // rectangle at X 10, Y 20, 100 by 50 is stored as [502 722 602 772].
            case ShapeType.Rotate180:
                left = current.Width - cropbox.Right; top = current.Height - cropbox.Bottom; width = cropbox.Right - cropbox.Left; height = cropbox.Bottom - cropbox.Top; break;
            case ShapeType.Rotate270:
                left = cropbox.Top; top = current.Width - cropbox.Right; width = cropbox.Bottom - cropbox.Top; height = cropbox.Right - cropbox.Left; break;
        }
        RectangleF box = new RectangleF(left, top, width, height);
        // ToArray writes X, Y, Right and Bottom, the same order ToRectangle reads back.
        dictionary.Set(StringDecryptor.DecryptString("", 59881), ToArray(box));
    }
    internal RectangleF TrimBox
    {
        get
        {
            // Falls back to CropBox, which itself falls back to MediaBox, when this entry is
            // missing, malformed or all zero.
            RectangleF stored = ToRectangle(dictionary[StringDecryptor.DecryptString("", 59741)] as PdfArray);
            RectangleF box = stored;
            if (box == RectangleF.Empty)
            {
                return CropBox;
            }
            return box;
        }
    }

    //
    // 摘要:
    //     Shrinks the Page TrimBox to make narrower the visible area of the PDF page.
    // 参数:
    //   width:
    //     Width of visible area.
    //
    //   height:
    //     Height of visible area.
    public void CenterTrimBox(float width, float height)
    {
        // Uses the CropBox, not the current TrimBox, as the starting rectangle; the trimming and
        // the early return when a span is too small work as in CenterCropBox.
        RectangleF box = CropBox;
        float left = box.X, top = box.Y;
        float right = box.Right, bottom = box.Bottom;
        float newLeft, newTop, newRight, newBottom, newWidth, newHeight;
        if (right > left)
        {
            float span = right - left;
            if (span > width)
            {
                newLeft = left + width / 2f;
                newRight = right - width / 2f;
                newWidth = newRight - newLeft;
            }
            else return;
        }
        else
        {
            float span = left - right;
            if (span > width)
            {
                newLeft = left - width / 2f;
                newRight = right + width / 2f;
                newWidth = newRight - newLeft;
            }
            else return;
        }
        if (bottom > top)
        {
            float span = bottom - top;
            if (span > height)
            {
                newTop = top + height / 2f;
                newBottom = bottom - height / 2f;
                newHeight = newBottom - newTop;
            }
            else return;
        }
        else
        {
            float span = top - bottom;
            if (span > height)
            {
                newTop = top - height / 2f;
                newBottom = bottom + height / 2f;
                newHeight = newBottom - newTop;
            }
            else return;
        }
        // SetTrimBox applies the same Rotation mapping as SetCropBox, again measured against the
        // CropBox size.
        SetTrimBox(new RectangleF(newLeft, newTop, newWidth, newHeight));
    }
    //
    // 摘要:
    //     Shrinks the Page TrimBox to make narrower the visible area of the PDF page.
    // 参数:
    //   left:
    //     Distance between left Page border and visible Page area.
    //
    //   bottom:
    //     Distance between bottom Page border and visible Page area.
    //
    //   width:
    //     Width of visible area.
    //
    //   height:
    //     Height of visible area.
    public void SetTrimBox(float left, float bottom, float width, float height) { SetTrimBox(new RectangleF(left, bottom, width, height)); }
    //
    // 摘要:
    //     Shrinks the Page TrimBox to make narrower the visible area of the PDF page.
    // 参数:
    //   cropbox:
    //     New visible Page area.
    [ComVisible(false)]
    public void SetTrimBox(RectangleF cropbox)
    {
        // The rotation mapping measures against the CropBox, and an unrecognised Rotation stores
        // the CropBox rectangle itself.
        RectangleF current = CropBox;
        float left = current.Left, top = current.Top, width = current.Width, height = current.Height;
        switch (Rotation)
        {
            case ShapeType.Rotate0:
                left = cropbox.Left; top = cropbox.Top; width = cropbox.Right - cropbox.Left; height = cropbox.Bottom - cropbox.Top; break;
            case ShapeType.Rotate90:
                left = current.Height - cropbox.Bottom; top = cropbox.Left; width = cropbox.Bottom - cropbox.Top; height = cropbox.Right - cropbox.Left; break;
            case ShapeType.Rotate180:
                left = current.Width - cropbox.Right; top = current.Height - cropbox.Bottom; width = cropbox.Right - cropbox.Left; height = cropbox.Bottom - cropbox.Top; break;
            case ShapeType.Rotate270:
                left = cropbox.Top; top = current.Width - cropbox.Right; width = cropbox.Bottom - cropbox.Top; height = cropbox.Right - cropbox.Left; break;
        }
        RectangleF box = new RectangleF(left, top, width, height);
        dictionary.Set(StringDecryptor.DecryptString("", 63536), ToArray(box));
    }

    internal RectangleF ArtBox
    {
        get
        {
            // Falls back to CropBox when this entry is missing, malformed or all zero.
            RectangleF stored = ToRectangle(dictionary[StringDecryptor.DecryptString("", 61336)] as PdfArray);
            RectangleF box = stored;
            if (box == RectangleF.Empty)
            {
                return CropBox;
            }
            return box;
        }
    }

    //
    // 摘要:
    //     Shrinks the Page ArtBox to make narrower the visible area of the PDF page.
    // 参数:
    //   width:
    //     Width of visible area.
    //
    //   height:
    //     Height of visible area.
    public void CenterArtBox(float width, float height)
    {
        // Starts from the CropBox like CenterTrimBox and returns unchanged if either span is not
        // larger than its argument.
        RectangleF box = CropBox;
        float left = box.X, top = box.Y;
        float right = box.Right, bottom = box.Bottom;
        float newLeft, newTop, newRight, newBottom, newWidth, newHeight;
        if (right > left)
        {
            float span = right - left;
            if (span > width)
            {
                newLeft = left + width / 2f;
                newRight = right - width / 2f;
                newWidth = newRight - newLeft;
            }
            else return;
        }
        else
        {
            float span = left - right;
            if (span > width)
            {
                newLeft = left - width / 2f;
                newRight = right + width / 2f;
                newWidth = newRight - newLeft;
            }
            else return;
        }
        if (bottom > top)
        {
            float span = bottom - top;
            if (span > height)
            {
                newTop = top + height / 2f;
                newBottom = bottom - height / 2f;
                newHeight = newBottom - newTop;
            }
            else return;
        }
        else
        {
            float span = top - bottom;
            if (span > height)
            {
                newTop = top - height / 2f;
                newBottom = bottom + height / 2f;
                newHeight = newBottom - newTop;
            }
            else return;
        }
        SetArtBox(new RectangleF(newLeft, newTop, newWidth, newHeight));
    }
    //
    // 摘要:
    //     Shrinks the Page ArtBox to make narrower the visible area of the PDF page.
    // 参数:
    //   left:
    //     Distance between left Page border and visible Page area.
    //
    //   bottom:
    //     Distance between bottom Page border and visible Page area.
    //
    //   width:
    //     Width of visible area.
    //
    //   height:
    //     Height of visible area.
    public void SetArtBox(float left, float bottom, float width, float height) { SetArtBox(new RectangleF(left, bottom, width, height)); }
    //
    // 摘要:
    //     Shrinks the Page ArtBox to make narrower the visible area of the PDF page.
    // 参数:
    //   cropbox:
    //     New visible Page area.
    [ComVisible(false)]
    public void SetArtBox(RectangleF cropbox)
    {
        // Same mapping as SetCropBox, measured against the CropBox; only the destination entry
        // differs.
        RectangleF current = CropBox;
        float left = current.Left, top = current.Top, width = current.Width, height = current.Height;
        switch (Rotation)
        {
            case ShapeType.Rotate0:
                left = cropbox.Left; top = cropbox.Top; width = cropbox.Right - cropbox.Left; height = cropbox.Bottom - cropbox.Top; break;
            case ShapeType.Rotate90:
                left = current.Height - cropbox.Bottom; top = cropbox.Left; width = cropbox.Bottom - cropbox.Top; height = cropbox.Right - cropbox.Left; break;
            case ShapeType.Rotate180:
                left = current.Width - cropbox.Right; top = current.Height - cropbox.Bottom; width = cropbox.Right - cropbox.Left; height = cropbox.Bottom - cropbox.Top; break;
            case ShapeType.Rotate270:
                left = cropbox.Top; top = current.Width - cropbox.Right; width = cropbox.Bottom - cropbox.Top; height = cropbox.Right - cropbox.Left; break;
        }
        RectangleF box = new RectangleF(left, top, width, height);
        dictionary.Set(StringDecryptor.DecryptString("", 58907), ToArray(box));
    }

    internal RectangleF BleedBox
    {
        get
        {
            // Falls back to CropBox when this entry is missing, malformed or all zero.
            RectangleF stored = ToRectangle(dictionary[StringDecryptor.DecryptString("", 57874)] as PdfArray);
            RectangleF box = stored;
            if (box == RectangleF.Empty)
            {
                return CropBox;
            }
            return box;
        }
    }

    //
    // 摘要:
    //     Shrinks the Page BleedBox to make narrower the visible area of the PDF page.
    // 参数:
    //   width:
    //     Width of visible area.
    //
    //   height:
    //     Height of visible area.
    public void CenterBleedBox(float width, float height)
    {
        // Starts from the CropBox like the other Center methods; the trimmed rectangle is remapped
        // by SetBleedBox.
        RectangleF box = CropBox;
        float left = box.X, top = box.Y;
        float right = box.Right, bottom = box.Bottom;
        float newLeft, newTop, newRight, newBottom, newWidth, newHeight;
        if (right > left)
        {
            float span = right - left;
            if (span > width)
            {
                newLeft = left + width / 2f;
                newRight = right - width / 2f;
                newWidth = newRight - newLeft;
            }
            else return;
        }
        else
        {
            float span = left - right;
            if (span > width)
            {
                newLeft = left - width / 2f;
                newRight = right + width / 2f;
                newWidth = newRight - newLeft;
            }
            else return;
        }
        if (bottom > top)
        {
            float span = bottom - top;
            if (span > height)
            {
                newTop = top + height / 2f;
                newBottom = bottom - height / 2f;
                newHeight = newBottom - newTop;
            }
            else return;
        }
        else
        {
            float span = top - bottom;
            if (span > height)
            {
                newTop = top - height / 2f;
                newBottom = bottom + height / 2f;
                newHeight = newBottom - newTop;
            }
            else return;
        }
        SetBleedBox(new RectangleF(newLeft, newTop, newWidth, newHeight));
    }
    //
    // 摘要:
    //     Shrinks the Page BleedBox to make narrower the visible area of the PDF page.
    // 参数:
    //   left:
    //     Distance between left Page border and visible Page area.
    //
    //   bottom:
    //     Distance between bottom Page border and visible Page area.
    //
    //   width:
    //     Width of visible area.
    //
    //   height:
    //     Height of visible area.
    public void SetBleedBox(float left, float bottom, float width, float height) { SetBleedBox(new RectangleF(left, bottom, width, height)); }
    //
    // 摘要:
    //     Shrinks the Page BleedBox to make narrower the visible area of the PDF page.
    // 参数:
    //   cropbox:
    //     New visible Page area.
    [ComVisible(false)]
    public void SetBleedBox(RectangleF cropbox)
    {
        // Same rotation mapping as SetCropBox, with an unrecognised Rotation storing the current
        // CropBox.
        RectangleF current = CropBox;
        float left = current.Left, top = current.Top, width = current.Width, height = current.Height;
        switch (Rotation)
        {
            case ShapeType.Rotate0:
                left = cropbox.Left; top = cropbox.Top; width = cropbox.Right - cropbox.Left; height = cropbox.Bottom - cropbox.Top; break;
            case ShapeType.Rotate90:
                left = current.Height - cropbox.Bottom; top = cropbox.Left; width = cropbox.Bottom - cropbox.Top; height = cropbox.Right - cropbox.Left; break;
            case ShapeType.Rotate180:
                left = current.Width - cropbox.Right; top = current.Height - cropbox.Bottom; width = cropbox.Right - cropbox.Left; height = cropbox.Bottom - cropbox.Top; break;
            case ShapeType.Rotate270:
                left = cropbox.Top; top = current.Width - cropbox.Right; width = cropbox.Bottom - cropbox.Top; height = cropbox.Right - cropbox.Left; break;
        }
        RectangleF box = new RectangleF(left, top, width, height);
        dictionary.Set(StringDecryptor.DecryptString("", 63430), ToArray(box));
    }

    internal FormState FormState
    {
        get
        {
            // LoadFormState wraps an existing entry or creates a new FormState and stores it, so
            // OnEditorChanged always has an object to update.
            if (formState == null)
            {
                LoadFormState();
            }
            return formState;
        }
    }

    internal string Identifier
    {
        get { return identifier; }
    }

    /// <summary>
    /// A fresh GUID string per instance; Duplicate and CopyAnnotations overwrite another page's
    /// identifier with this one, so several pages can end up sharing a value.
    /// </summary>
    private string identifier = System.Guid.NewGuid().ToString();

    public PdfPage(float width, float height)
    {
        // Sizes are in points; zero or negative values throw before any dictionary is created.
        if (width <= 0f)
        {
            throw new ArgumentOutOfRangeException(StringDecryptor.DecryptString("", 57677));
        }
        if (height <= 0f)
        {
            throw new ArgumentOutOfRangeException(StringDecryptor.DecryptString("", 57734));
        }
        // A new page gets a type name entry and a box array [0 0 width height]; document stays
        // null until Duplicate adopts the page.
        dictionary = new PdfDictionary();
        dictionary.Set(StringDecryptor.DecryptString("", 62829), new PdfName(StringDecryptor.DecryptString("", 63362)));
        dictionary.Set(StringDecryptor.DecryptString("", 58781), ToArray(0f, 0f, width, height));
        Group = new GraphicsList();
    }

    //
    // 摘要:
    //     Initializes new instance of PdfPage class.
    // 参数:
    //   width:
    //     Width of the Page.
    //
    //   height:
    //     Height of the Page.
    //
    //   units:
    //     Measurement units of values provided as width and height parameters. 1/72 inch is
    //     default measurement unit of a PDF page.
    public PdfPage(float width, float height, MeasureUnit units)
    {
        if (width <= 0f)
        {
            throw new ArgumentOutOfRangeException(StringDecryptor.DecryptString("", 61716));
        }
        if (height <= 0f)
        {
            throw new ArgumentOutOfRangeException(StringDecryptor.DecryptString("", 59653));
        }
        // Converts to points at 72 per inch: 8.5 inches gives 612, 210 millimetres about 595.3,
        // 816 pixels at 96 per inch 612, and 12240 twentieths 612.
        float pointWidth, pointHeight;
        switch (units)
        {
            case MeasureUnit.Inch:
                pointWidth = width * 72f;
                pointHeight = height * 72f;
                break;
            case MeasureUnit.Millimeter:
                pointWidth = width / 25.4f * 72f;
                pointHeight = height / 25.4f * 72f;
                break;
            case MeasureUnit.Centimeter:
                pointWidth = width / 2.54f * 72f;
                pointHeight = height / 2.54f * 72f;
                break;
            case MeasureUnit.Pixel:
                pointWidth = width / 96f * 72f;
                pointHeight = height / 96f * 72f;
                break;
            case MeasureUnit.HighDpiPixel:
                pointWidth = width / 120f * 72f;
                pointHeight = height / 120f * 72f;
                break;
            case MeasureUnit.Twentieth:
                pointWidth = width / 20f;
                pointHeight = height / 20f;
                break;
            case MeasureUnit.PrintDot:
                pointWidth = width / 300f * 72f;
                pointHeight = height / 300f * 72f;
                break;
            // Any unit not listed keeps the values unchanged as points.
            default:
                pointWidth = width;
                pointHeight = height;
                break;
        }
        dictionary = new PdfDictionary();
        dictionary.Set(StringDecryptor.DecryptString("", 58113), new PdfName(StringDecryptor.DecryptString("", 58448)));
        dictionary.Set(StringDecryptor.DecryptString("", 61403), ToArray(0f, 0f, pointWidth, pointHeight));
        Group = new GraphicsList();
    }

    //
    // 摘要:
    //     Initializes new instance of PdfPage class.
    // 参数:
    //   size:
    //     Page size type.
    //
    //   orientation:
    //     Page orientation.
    public PdfPage(ErrorCode size, PageMargins orientation)
    {
        // No size check here; the box comes straight from PageGeometry.GetPaperBounds for the
        // given size and orientation.
        dictionary = new PdfDictionary();
        dictionary.Set(StringDecryptor.DecryptString("", 57771), new PdfName(StringDecryptor.DecryptString("", 59295)));
        dictionary.Set(StringDecryptor.DecryptString("", 59198), ToArray(PageGeometry.GetPaperBounds(size, orientation)));
        Group = new GraphicsList();
    }

    //
    // 摘要:
    //     Initializes new instance of PdfPage class.
    // 参数:
    //   size:
    //     Page size type.
    public PdfPage(ErrorCode size) : this(size, PageMargins.Portrait) { }
    /// <summary>
    /// Wraps an existing dictionary without copying or validating it; document may be null, and
    /// Duplicate then treats the page as unowned.
    /// </summary>
    internal PdfPage(PdfDictionary dictionary, PdfDocument2 document)
    {
        this.dictionary = dictionary;
        this.document = document;
        Group = new GraphicsList();
    }

    //
    // 摘要:
    //     Get all content of the page as an unformatted text string.
    public string ExtractText()
    {
        try
        {
            // The contents entry and Resources go to TextExtractor.ahzu; reading Resources may
            // first add a new resources entry to the dictionary.
            return TextExtractor.ahzu(dictionary[StringDecryptor.DecryptString("", 63675)], Resources);
        }
        catch
        {
            // Any exception during extraction yields an empty string, so a failure looks the same
            // as a page without text.
            return "";
        }
    }
    //
    // 摘要:
    //     Returns the page content streams together with a copy of the page resources.
    public AppearanceBuilder Serialize()
    {
        // Builds one MemoryStream holding two leading bytes, then the bytes of each content
        // stream, then a closing byte, and pairs it with a clone of Resources and the page Width
        // and Height.
        MemoryStream stream = new MemoryStream();
        stream.WriteByte((byte)113);
        stream.WriteByte((byte)10);
        byte[] buffer = new byte[4096];
        PdfObject contents = dictionary[StringDecryptor.DecryptString("", 63251)];
        // A single stream is copied directly; an array is copied element by element with a byte 10
        // after each, and any other or missing entry leaves only the framing bytes.
        if (contents is PdfStream)
        {
            CopyStream((contents as PdfStream), buffer, stream);
        }
        else if (contents is PdfArray)
        {
            PdfArray array = contents as PdfArray;
            for (int i = 0; i < array.atya; i++)
            {
                // Elements that are not PdfStream become null and CopyStream skips them, but the
                // separator byte is still written.
                CopyStream((array[i] as PdfStream), buffer, stream);
                stream.WriteByte((byte)10);
            }
        }
        stream.WriteByte((byte)13);
        // The stream is handed over with its position at the end of the written data.
        return new AppearanceBuilder(stream, (Resources.Clone() as AcroFormManager), Width, Height);
    }

    /// <summary>
    /// Copies the link annotations of this page to another page, scaled into the given area.
    /// </summary>
    /// <param name="page">Page to add the annotations to.</param>
    /// <param name="x">X position of the page at the destination page.</param>
    /// <param name="y">Y position of the page at the destination page.</param>
    /// <param name="width">Width of the page at the destination page.</param>
    /// <param name="height">Height of the page at the destination page.</param>
    /// <param name="rotation">Specifies whether the added annotations should be rotated.</param>
    public void CopyAnnotations(PdfPage page, float x, float y, float width, float height, ShapeType rotation = ShapeType.Rotate0)
    {
        if (page != null)
        {
            // A null destination throws InvalidMatrixException in the else branch, and so does a
            // zero or negative width or height here, before any annotation is touched.
            if (width <= 0f || height <= 0f) throw new InvalidMatrixException(StringDecryptor.DecryptString("", 59242));
            // Reading Annotations on either page may create an empty annotation array in its
            // dictionary.
            foreach (Annotation annotation in Annotations)
            {
                // Only LinkAnnotation instances are copied; other annotations are skipped.
                if (annotation is LinkAnnotation)
                {
                    float oldLeft = annotation.left, oldTop = annotation.top, oldWidth = annotation.width, oldHeight = annotation.height;
                    // Scales by destination size over this page's size: a 612 by 792 page placed
                    // at 0,0 with width 306 and height 396 turns an annotation at 100,200 sized 50
                    // by 20 into one at 50,100 sized 25 by 10.
                    float scaleX = width / Width, scaleY = height / Height;
                    float left = x + annotation.left * scaleX, top = y + annotation.top * scaleY;
                    float right = left + annotation.width * scaleX, bottom = top + annotation.height * scaleY;
                    // The rotated cases measure against this page's Width and Height, not the
                    // destination page's; an unlisted rotation is handled like Rotate0.
                    switch (rotation)
                    {
                        case ShapeType.Rotate0:
                            annotation.left = left; annotation.top = top; annotation.width = right - left; annotation.height = bottom - top; break;
                        case ShapeType.Rotate90:
                            annotation.left = Height - bottom; annotation.top = left; annotation.width = bottom - top; annotation.height = right - left; break;
                        case ShapeType.Rotate180:
                            annotation.left = Width - right; annotation.top = Height - bottom; annotation.width = right - left; annotation.height = bottom - top; break;
                        case ShapeType.Rotate270:
                            annotation.left = top; annotation.top = Width - right; annotation.width = bottom - top; annotation.height = right - left; break;
                        default:
                            annotation.left = left; annotation.top = top; annotation.width = right - left; annotation.height = bottom - top; break;
                    }
                    // The annotation's geometry is overwritten only for this Add call and restored
                    // right after, so this page's own annotation keeps its position.
                    page.Annotations.Add(annotation);
                    annotation.left = oldLeft;
                    annotation.top = oldTop;
                    annotation.width = oldWidth;
                    annotation.height = oldHeight;
                }
            }
            // The destination page takes this page's identifier.
            if (identifier != null) page.identifier = identifier;
        }
        else throw new InvalidMatrixException(StringDecryptor.DecryptString("", 62081));
    }

    internal PdfDictionary GetDictionary()
    {
        // Returns the live dictionary, so callers that change it change this page.
        return this.dictionary;
    }

    internal PdfPage Duplicate(PdfDocument2 target)
    {
        // A page with no owning document is adopted in place: the same instance is returned after
        // its document, cached actions and annotations are pointed at target.
        if (document == null)
        {
            // document is assigned first so that the Annotations read below, if it loads the
            // collection now, builds it for target.
            document = target;
            // Only actions already cached are updated; ones not yet loaded are created for target
            // when first read, since LoadAction uses document.
            if (closeAction != null) closeAction.SetOwner(target);
            if (openAction != null) openAction.SetOwner(target);
            // Annotations are touched only when the dictionary already holds an array for them, so
            // adopting a page without one adds no entry.
            if ((dictionary[StringDecryptor.DecryptString("", 60541)] is PdfArray))
            {
                for (int i = 0; i < Annotations.Count; i++)
                {
                    Annotations[i].SetPage(target);
                    // ConnectorShape annotations are also passed to the target document through
                    // __ne1521ad7bec10e2e3a6c205c.
                    if ((Annotations[i] is ConnectorShape)) document.__ne1521ad7bec10e2e3a6c205c((Annotations[i] as ConnectorShape));
                }
            }
            return this;
        }
        // An owned page is copied instead: DocumentCopier.CopyDocument supplies the dictionary for
        // a new PdfPage that belongs to target.
        var copy = DocumentCopier.CopyDocument(GetDictionary());
        PdfPage page = new PdfPage(copy, target);
        // Annotations go through CopyWith for target, and the private setter writes the copied
        // nodes into the new page's dictionary.
        if ((dictionary[StringDecryptor.DecryptString("", 60541)] is PdfArray)) page.Annotations = Annotations.CopyWith(target, this);
        // The getters load the actions from this page; the new page's setters then store copies
        // made with CopyFor for target, since that page's document is target.
        if (CloseAction != null) page.CloseAction = CloseAction;
        if (OpenAction != null) page.OpenAction = OpenAction;
        page.identifier = identifier;
        return page;
    }

    private void InsertSaveState(PdfArray array)
    {
        // Builds a two-byte stream, 113 then 13, with an empty stream dictionary, and hands it to
        // amtl at index 0 of the content array.
        MemoryStream memoryStream = new MemoryStream(2);
        memoryStream.WriteByte((byte)113);
        memoryStream.WriteByte((byte)13);
        PdfStream stream = new PdfStream(new PdfDictionary(), memoryStream);
        array.amtl(0, stream);
    }

    private void AppendEditorStream(PdfArray array)
    {
        // The appended stream starts as 81, 13, 113, 13, 81, and the same MemoryStream instance
        // goes to both the PdfStream and the new BoundingBox, with its position left after the
        // fifth byte.
        MemoryStream memoryStream = new MemoryStream();
        memoryStream.WriteByte((byte)81);
        memoryStream.WriteByte((byte)13);
        memoryStream.WriteByte((byte)113);
        memoryStream.WriteByte((byte)13);
        memoryStream.WriteByte((byte)81);
        PdfDictionary streamDictionary = new PdfDictionary();
        PdfStream stream = new PdfStream(streamDictionary, memoryStream);
        array.Add(stream);
        // The editor is bounded by the current Bounds; ResizeWidth and ResizeHeight later update
        // it through SetBounds.
        this.editor = new BoundingBox(memoryStream, this.Resources, Bounds);
        this.editor.agtt = this;
        // Each Drawn event is forwarded to OnEditorChanged, which records the change in the form
        // state.
        this.editor.Drawn += this.OnEditorChanged;
    }

    private void LoadEditor()
    {
        // Handles three shapes of the contents entry: an existing array gets a prefix stream at
        // its front and the editor stream at its end; a single stream is wrapped in a new array
        // between the same two; anything else is replaced by one new stream.
        PdfObject contents = this.dictionary[StringDecryptor.DecryptString("", 58611)];
        if (contents is PdfArray)
        {
            this.InsertSaveState(contents as PdfArray);
            this.AppendEditorStream(contents as PdfArray);
            return;
        }
        if (contents is PdfStream)
        {
            PdfArray array = new PdfArray();
            this.InsertSaveState(array);
            // The original stream keeps its place between the prefix and the editor stream, and
            // the new array replaces the entry.
            array.Add(contents);
            this.AppendEditorStream(array);
            this.dictionary.Set(StringDecryptor.DecryptString("", 58611), array);
            return;
        }
        // Without existing content no prefix stream is inserted; the single new stream holds 113,
        // 13 and 81 and its MemoryStream is the one given to the editor.
        PdfArray newArray = new PdfArray();
        PdfStream stream = new PdfStream();
        MemoryStream memoryStream = stream.amuv();
        memoryStream.WriteByte((byte)113);
        memoryStream.WriteByte((byte)13);
        memoryStream.WriteByte((byte)81);
        newArray.Add(stream);
        this.dictionary.Set(StringDecryptor.DecryptString("", 58611), newArray);
        this.editor = new BoundingBox(memoryStream, this.Resources, Bounds);
        this.editor.agtt = this;
        this.editor.Drawn += this.OnEditorChanged;
    }

    private void OnEditorChanged(object sender, EditorChangedArgs e)
    {
        // Copies e.atnn into FormState.atjm and sets atjn; reading FormState may create the
        // form-state entry first.
        this.FormState.atjm = e.atnn;
        this.FormState.atjn = true;
    }

    private void LoadContent()
    {
        // Unlike the other loaders, nothing is written to the dictionary when the entry is missing
        // or not a PdfStream.
        PdfStream stream = this.dictionary[StringDecryptor.DecryptString("", 58542)] as PdfStream;
        if (stream == null)
        {
            return;
        }
        this.content = new ImageSaver(stream);
    }

    private void LoadResources()
    {
        // A missing or non-dictionary entry is replaced by a new AcroFormManager whose Root is
        // stored, so later reads see the same object.
        PdfDictionary resourceDictionary = this.dictionary[StringDecryptor.DecryptString("", 57914)] as PdfDictionary;
        if (resourceDictionary == null)
        {
            this.resources = new AcroFormManager();
            this.dictionary.Set(StringDecryptor.DecryptString("", 57914), this.resources.Root);
            return;
        }
        this.resources = new AcroFormManager(resourceDictionary);
    }

    private void LoadAnnotations()
    {
        // An existing array is wrapped as is; otherwise a new empty collection is created and its
        // nodes stored under the same entry.
        PdfArray array = this.dictionary[StringDecryptor.DecryptString("", 60182)] as PdfArray;
        if (array != null)
        {
            this.annotations = new AnnotationCollection(array, this.document, this);
            return;
        }
        this.annotations = new AnnotationCollection(this.document, this);
        this.dictionary.Set(StringDecryptor.DecryptString("", 60182), this.annotations.GetNodes());
    }

    private void LoadFormState()
    {
        // An existing dictionary is wrapped; otherwise a new FormState is created and the result
        // of aita is stored.
        PdfDictionary stateDictionary = this.dictionary[StringDecryptor.DecryptString("", 58762)] as PdfDictionary;
        if (stateDictionary != null)
        {
            this.formState = new FormState(stateDictionary);
            return;
        }
        this.formState = new FormState();
        this.dictionary.Set(StringDecryptor.DecryptString("", 58762), this.formState.aita());
    }

    private void ResizeWidth(float width)
    {
        // Bounds is read before either entry is rewritten, so both boxes get the old left, Y and
        // height with the new width, and a box larger than Bounds shrinks to it.
        RectangleF rectangleF = Bounds;
        // The first box entry is rewritten only when it already exists as an array; the second is
        // always written.
        if (dictionary[StringDecryptor.DecryptString("", 61826)] is PdfArray)
        {
            dictionary.Set(StringDecryptor.DecryptString("", 61826), ToArray(rectangleF.Left, rectangleF.Top, width, rectangleF.Height));
        }
        dictionary.Set(StringDecryptor.DecryptString("", 58202), ToArray(rectangleF.Left, rectangleF.Top, width, rectangleF.Height));
        if (editor == null)
        {
            return;
        }
        // Bounds is read again after the writes so the editor, if already loaded, gets the new
        // size.
        editor.SetBounds(Bounds);
    }

    private void ResizeHeight(float height)
    {
        RectangleF rectangleF = Bounds;
        if (dictionary[StringDecryptor.DecryptString("", 60929)] is PdfArray)
        {
            // Keeps Bottom fixed and moves Y: with Bounds 0,0 sized 612 by 792 and height 500 the
            // array becomes [0 292 612 792].
            dictionary.Set(StringDecryptor.DecryptString("", 60929), ToArray(rectangleF.Left, rectangleF.Bottom - height, rectangleF.Width, height));
        }
        dictionary.Set(StringDecryptor.DecryptString("", 62396), ToArray(rectangleF.Left, rectangleF.Bottom - height, rectangleF.Width, height));
        if (editor == null)
        {
            return;
        }
        editor.SetBounds(Bounds);
    }

    private static RectangleF ToRectangle(PdfArray array)
    {
        // Reads four numbers as left, Y, right and bottom and returns sizes as differences, so [10
        // 20 110 70] gives X 10, Y 20, 100 by 50; reversed coordinates give negative sizes.
        if (array == null)
        {
            return RectangleF.Empty;
        }
        // If reading or casting any element throws, the exception is swallowed and Empty is
        // returned, the same result as a missing array.
        try
        {
            float left = (float)((PdfNumber)array[0]).GetValue();
            float top = (float)((PdfNumber)array[1]).GetValue();
            float right = (float)((PdfNumber)array[2]).GetValue();
            float bottom = (float)((PdfNumber)array[3]).GetValue();
            return new RectangleF(left, top, right - left, bottom - top);
        }
        catch
        {
        }
        return RectangleF.Empty;
    }

    private static PdfArray ToArray(float x, float y, float width, float height)
    {
        // Takes a size and stores corner coordinates: x 10 with width 100 is written as 10 and
        // 110.
        PdfArray array = new PdfArray();
        array.Add(new PdfNumber(x));
        array.Add(new PdfNumber(y));
        array.Add(new PdfNumber(x + width));
        array.Add(new PdfNumber(y + height));
        return array;
    }

    private static PdfArray ToArray(RectangleF rectangle)
    {
        // Writes X, Y, Right and Bottom, the inverse of ToRectangle.
        PdfArray array = new PdfArray();
        array.Add(new PdfNumber(rectangle.X));
        array.Add(new PdfNumber(rectangle.Y));
        array.Add(new PdfNumber(rectangle.Right));
        array.Add(new PdfNumber(rectangle.Bottom));
        return array;
    }

    private void LoadAction(string key)
    {
        // Looks up the action dictionary, then the given key inside it; a missing level or a
        // non-dictionary value leaves the cache unchanged.
        PdfDictionary actions = this.dictionary[StringDecryptor.DecryptString("", 63452)] as PdfDictionary;
        if (actions != null)
        {
            PdfDictionary action = actions[key] as PdfDictionary;
            if (action != null)
            {
                // FormNode.Create is given this page's document, which is null for pages not yet
                // placed into one.
                this.CacheAction(FormNode.Create(action, this.document), key);
            }
        }
    }

    private void StoreAction(FormNode action, string key)
    {
        // Clearing drops the cached action and the key, and removes the whole action dictionary
        // when atyd reports zero, so no empty dictionary remains.
        if (action == null)
        {
            this.CacheAction(null, key);
            if (this.dictionary[StringDecryptor.DecryptString("", 63699)] is PdfDictionary)
            {
                (this.dictionary[StringDecryptor.DecryptString("", 63699)] as PdfDictionary).Remove(key);
                if ((this.dictionary[StringDecryptor.DecryptString("", 63699)] as PdfDictionary).atyd == 0)
                {
                    this.dictionary.Remove(StringDecryptor.DecryptString("", 63699));
                }
            }
            return;
        }
        // The caller's FormNode is not stored; a copy made by CopyFor for this page's document is
        // cached and its dictionary written.
        FormNode copy = action.CopyFor(this.document);
        this.CacheAction(copy, key);
        // The action dictionary is created on demand before the key is set.
        if (!(this.dictionary[StringDecryptor.DecryptString("", 63699)] is PdfDictionary))
        {
            this.dictionary.Set(StringDecryptor.DecryptString("", 63699), new PdfDictionary());
        }
        (this.dictionary[StringDecryptor.DecryptString("", 63699)] as PdfDictionary).Set(key, copy.GetDictionary());
    }

    private void CacheAction(FormNode action, string key)
    {
        string text = key;
        // Assigns openAction or closeAction depending on which of two strings key equals; any
        // other key changes neither field.
        if (text == StringDecryptor.DecryptString("", 63554))
        {
            this.openAction = action;
            return;
        }
        if (text != StringDecryptor.DecryptString("", 59703))
        {
            return;
        }
        this.closeAction = action;
    }

    private static float PickOrigin(float first, float second)
    {
        // With the same sign the larger value wins, so (0, 10) gives 10 and (-10, -5) gives -5;
        // with mixed signs the non-negative one wins, so (-10, 5) gives 5.
        if ((first >= 0f && second >= 0f) || (first < 0f && second < 0f))
        {
            return Math.Max(first, second);
        }
        if (first < 0f)
        {
            return second;
        }
        return first;
    }

    private void CopyStream(PdfStream source, byte[] buffer, Stream target)
    {
        if (source == null)
        {
            return;
        }
        // amuu is called on the source before its data stream is fetched through amuv and rewound
        // to the start.
        source.amuu();
        Stream stream = source.amuv();
        stream.Position = 0L;
        int count;
        // Copies in chunks the size of the caller's buffer, 4096 from Serialize, reusing one
        // buffer for every stream and leaving the source stream at its end.
        while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
        {
            target.Write(buffer, 0, count);
        }
    }
}
