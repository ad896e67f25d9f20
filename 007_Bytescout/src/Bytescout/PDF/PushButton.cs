/*
 * Defines a PDF form push button whose caption, font and colour live in this object and are drawn
 * into the widget's appearance streams. Changing the caption, font, font colour or font size calls
 * RefreshAppearance, which rebuilds the AP entry from scratch. The public constructors set
 * defaults and draw at once. The dictionary-based constructors wrap an existing field without
 * redrawing. CloneForPage either rebinds this button to a new document and page or copies its
 * dictionary into a new button for the target page.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
    /// <summary>
    /// Represents a pushbutton interactive element.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class PushButton : ButtonField
    {
        private Font font;
        private DeviceColor fontColor;

        /// <summary>
        /// Gets a Bytescout.PDF.AnnotationType value that qualifies Bytescout.PDF.Field.
        /// </summary>
        public override AnnotationType Type
        {
            get { return AnnotationType.PushButton; }
        }

        /// <summary>
        /// Gets or sets the behavior of Bytescout.PDF.PushButton when the user track the mouse over it.
        /// </summary>
        public PushButtonHighlightingMode HighlightingMode
        {
            // The entry is read with an `as` cast, so a missing H key or a non-name value reaches
            // the mapper as null.
            get { return PdfEnumMapper.PdfNameToPushButtonHighlightingMode(dictionary["H"] as PdfName2); }
            set { dictionary.Set("H", PdfEnumMapper.PushButtonHighlightingModeToPdfName(value)); }
        }

        /// <summary>
        /// Gets or sets the caption in pushbutton.
        /// </summary>
        public string Caption
        {
            get { return Characteristics.NormalCaption; }
            // The caption is stored in the characteristics dictionary first, so the redraw that
            // follows reads the new text.
            set { Characteristics.NormalCaption = value; RefreshAppearance(); }
        }

        /// <summary>
        /// Gets or sets font to display caption.
        /// </summary>
        public Font Font
        {
            get { return font; }
            set
            {
                if (value == null) throw new System.NullReferenceException();

                // The handler moves from the old font to the new one. Size changes on a font no
                // longer assigned here then stop redrawing this button.
                this.font.SizeChanged -= new ProgressCallback(OnFontChanged);
                this.font = value;
                this.font.SizeChanged += new ProgressCallback(OnFontChanged);

                RefreshAppearance();
            }
        }

        /// <summary>
        /// Gets or sets the color for caption.
        /// </summary>
        public DeviceColor FontColor
        {
            get { return fontColor; }
            set
            {
                if (value == null) throw new System.NullReferenceException();

                this.fontColor = value;

                RefreshAppearance();
            }
        }

        /// <summary>
        /// Create new <see cref="PushButton"/> form field.
        /// </summary>
        /// <param name="left">The left edge of the interactive element.</param>
        /// <param name="top">The top edge of the interactive element in the page.</param>
        /// <param name="width">The width of the interactive element.</param>
        /// <param name="height">The height of the interactive element.</param>
        /// <param name="name">Name of this form field.</param>
        public PushButton(float left, float top, float width, float height, string name)
            : base(left, top, width, height, name, null)
        {
            // Defaults are mid-grey background (gray 153), black border, black 12 pt Helvetica
            // caption. The font must be assigned before RefreshAppearance, because
            // DrawMainAppearance reads it.
            PushButton2 = true;
            Characteristics.BackgroundColor = new ColorGray(153);
            Characteristics.BorderColor = new ColorRGB(0, 0, 0);
            font = new Font(StandardFonts.Helvetica, 12);
            font.SizeChanged += new ProgressCallback(OnFontChanged);
            fontColor = new ColorRGB(0, 0, 0);
            RefreshAppearance();
        }

        /// <summary>
        /// Create new <see cref="PushButton"/> form field.
        /// </summary>
        /// <param name="boundingBox">The rectangle coordinates for PushButton.</param>
        /// <param name="name">Name of this form field.</param>
        public PushButton(System.Drawing.RectangleF boundingBox, string name)
            : this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height, name)
        {
        }

        /// <summary>
        /// Wrapping an existing dictionary always installs the default font and colour. It does not
        /// redraw, so the stored appearance stays until a property changes.
        /// </summary>
        internal PushButton(PdfDictionary2 dict, IDocumentAccessor doc)
            : this(dict, doc, true)
        {
        }

        internal PushButton(PdfDictionary2 dict, IDocumentAccessor doc, bool isAddedToArray)
            : base(dict, doc)
        {
            // CloneForPage passes false to skip the defaults, because it assigns the source
            // button's font and colour itself right after construction.
            if (!isAddedToArray)
                return;
            font = new Font(StandardFonts.Helvetica, 12);
            font.SizeChanged += new ProgressCallback(OnFontChanged);
            fontColor = new ColorRGB(0, 0, 0);
        }

        internal override Annotation CloneForPage(IDocumentAccessor newdoc, Page newpage)
        {
            // A button not yet tied to a page is moved rather than copied: the same instance is
            // rebound and returned.
            if (linkedPage == null)
            {
                SetDocument(newdoc);
                SetPage(newpage, true);
                return this;
            }

            // The dictionary is deep-copied with its children and the field entries are copied
            // across, so the clone can be changed without touching the source dictionary.
            PdfDictionary2 pdfDictionary = DictionaryCloner.CloneWithChild(dictionary);
            Field.CopyFieldEntries(dictionary, pdfDictionary);

            PushButton clone = new PushButton(pdfDictionary, newdoc, false);
            // The clone is first given the source's page without adding it there, then added to
            // the new page.
            clone.SetPage(linkedPage, false);
            clone.SetPage(newpage, true);
            clone.fontColor = fontColor;
            clone.font = font;
            // The clone gets the source's font and colour and subscribes its own handler to that
            // font's size change, so a resize on it redraws the clone as well.
            clone.font.SizeChanged += new ProgressCallback(clone.OnFontChanged);

            Field.CopyFieldActions(this, clone);

            return clone;
        }

        #region event handlers

        internal override void SetDocument(IDocumentAccessor doc)
        {
            // The document is stored first, then handed to each of the 15 action slots that is
            // set. Empty slots are skipped.
            pageTree = doc;

            if (OnMouseEnter != null)
                OnMouseEnter.PropagateDocument(doc);
            if (OnMouseExit != null)
                OnMouseExit.PropagateDocument(doc);
            if (OnMouseDown != null)
                OnMouseDown.PropagateDocument(doc);
            if (OnMouseUp != null)
                OnMouseUp.PropagateDocument(doc);
            if (OnReceiveFocus != null)
                OnReceiveFocus.PropagateDocument(doc);
            if (OnLoseFocus != null)
                OnLoseFocus.PropagateDocument(doc);
            if (OnPageOpen != null)
                OnPageOpen.PropagateDocument(doc);
            if (OnPageClose != null)
                OnPageClose.PropagateDocument(doc);
            if (OnPageVisible != null)
                OnPageVisible.PropagateDocument(doc);
            if (OnPageInvisible != null)
                OnPageInvisible.PropagateDocument(doc);
            if (OnKeyPressed != null)
                OnKeyPressed.PropagateDocument(doc);
            if (OnBeforeFormatting != null)
                OnBeforeFormatting.PropagateDocument(doc);
            if (OnChange != null)
                OnChange.PropagateDocument(doc);
            if (OnOtherFieldChanged != null)
                OnOtherFieldChanged.PropagateDocument(doc);
            if (OnActivated != null)
                OnActivated.PropagateDocument(doc);
        }
        #endregion

        internal override void RefreshAppearance()
        {
            PdfDictionary2 ap = new PdfDictionary2();
            // The identity matrix [1, 0, 0, 1, 0, 0] places the drawing in the template's own
            // Width by Height space with no scaling or offset.
            GraphicsTemplate normalAppearance = new GraphicsTemplate(Width, Height, new float[] { 1, 0, 0, 1, 0, 0 });
            // Background, border and caption are drawn in this order, so the caption lies on top
            // of both.
            DrawBackground(normalAppearance);
            DrawBorder(normalAppearance);
            DrawMainAppearance(normalAppearance);
            ap.Set("N", normalAppearance.GetContent());
            // The down (D) appearance gets the same content as the normal (N) one, so a pressed
            // button looks the same as an idle one.
            ap.Set("D", normalAppearance.GetContent());

            // A new AP dictionary replaces any existing one, so appearance states not built here
            // are dropped.
            dictionary.Set("AP", ap);
        }

        private void DrawMainAppearance(GraphicsTemplate g)
        {
            StringFormat f = new StringFormat();

            f.HorizontalAlign = HorizontalAlign.Center;
            f.VerticalAlign = VerticalAlign.Center;

            // The layout rectangle is the whole template, so the caption is centred both ways
            // within the button's bounds.
            g.DrawString(Caption, font,
                new SolidBrush(fontColor),
                new System.Drawing.RectangleF(0, 0, Width, Height), f);
        }

        private void OnFontChanged(object sender)
        {
            // Fired by the font's SizeChanged event; the sender is ignored and the whole
            // appearance is rebuilt.
            RefreshAppearance();
        }
    }
}
