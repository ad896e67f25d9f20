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
            get { return PdfEnumMapper.PdfNameToPushButtonHighlightingMode(dictionary["H"] as PdfName2); }
            set { dictionary.Set("H", PdfEnumMapper.PushButtonHighlightingModeToPdfName(value)); }
        }

        /// <summary>
        /// Gets or sets the caption in pushbutton.
        /// </summary>
        public string Caption
        {
            get { return _widgetAnnot.Caption; }
            set { _widgetAnnot.Caption = value; RebuildAppearance(); }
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

                this.font.SizeChanged -= new ProgressCallback(OnFontChanged);
                this.font = value;
                this.font.SizeChanged += new ProgressCallback(OnFontChanged);

                RebuildAppearance();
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

                RebuildAppearance();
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
            PushButton2 = true;
            _widgetAnnot.BackgroundColor = new ColorGray(153);
            _widgetAnnot.BorderColor = new ColorRGB(0, 0, 0);
            font = new Font(StandardFonts.Helvetica, 12);
            font.SizeChanged += new ProgressCallback(OnFontChanged);
            fontColor = new ColorRGB(0, 0, 0);
            RebuildAppearance();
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

        internal PushButton(PdfDictionary2 dict, IDocumentAccessor doc)
            : this(dict, doc, true)
        {
        }

        internal PushButton(PdfDictionary2 dict, IDocumentAccessor doc, bool isAddedToArray)
            : base(dict, doc)
        {
            if (!isAddedToArray)
                return;
            font = new Font(StandardFonts.Helvetica, 12);
            font.SizeChanged += new ProgressCallback(OnFontChanged);
            fontColor = new ColorRGB(0, 0, 0);
        }

        internal override Annotation CopyToPage(IDocumentAccessor newdoc, Page newpage)
        {
            if (linkedPage == null)
            {
                initEvents(newdoc);
                createNewPage(newpage, true);
                return this;
            }

            PdfDictionary2 pdfDictionary = DictionaryCloner.CloneWithChild(dictionary);
            Field.appendFieldToFormTree(dictionary, pdfDictionary);

            PushButton clone = new PushButton(pdfDictionary, newdoc, false);
            clone.createNewPage(linkedPage, false);
            clone.createNewPage(newpage, true);
            clone.fontColor = fontColor;
            clone.font = font;
            clone.font.SizeChanged += new ProgressCallback(clone.OnFontChanged);

            Field.basicInit(this, clone);

            return clone;
        }

        #region event handlers

        internal override void initEvents(IDocumentAccessor doc)
        {
            pageTree = doc;

            if (OnMouseEnter != null)
                OnMouseEnter.Attach(doc);
            if (OnMouseExit != null)
                OnMouseExit.Attach(doc);
            if (OnMouseDown != null)
                OnMouseDown.Attach(doc);
            if (OnMouseUp != null)
                OnMouseUp.Attach(doc);
            if (OnReceiveFocus != null)
                OnReceiveFocus.Attach(doc);
            if (OnLoseFocus != null)
                OnLoseFocus.Attach(doc);
            if (OnPageOpen != null)
                OnPageOpen.Attach(doc);
            if (OnPageClose != null)
                OnPageClose.Attach(doc);
            if (OnPageVisible != null)
                OnPageVisible.Attach(doc);
            if (OnPageInvisible != null)
                OnPageInvisible.Attach(doc);
            if (OnKeyPressed != null)
                OnKeyPressed.Attach(doc);
            if (OnBeforeFormatting != null)
                OnBeforeFormatting.Attach(doc);
            if (OnChange != null)
                OnChange.Attach(doc);
            if (OnOtherFieldChanged != null)
                OnOtherFieldChanged.Attach(doc);
            if (OnActivated != null)
                OnActivated.Attach(doc);
        }
        #endregion

        internal override void RebuildAppearance()
        {
            PdfDictionary2 ap = new PdfDictionary2();
            GraphicsTemplate normalAppearance = new GraphicsTemplate(Width, Height, new float[] { 1, 0, 0, 1, 0, 0 });
            DrawBackground(normalAppearance);
            DrawBorder(normalAppearance);
            DrawMainAppearance(normalAppearance);
            ap.Set("N", normalAppearance.GetContent());
            ap.Set("D", normalAppearance.GetContent());

            dictionary.Set("AP", ap);
        }

        private void DrawMainAppearance(GraphicsTemplate g)
        {
            StringFormat f = new StringFormat();

            f.HorizontalAlign = HorizontalAlign.Center;
            f.VerticalAlign = VerticalAlign.Middle;

            g.DrawString(Caption, font,
                new SolidBrush((Color)fontColor),
                new System.Drawing.RectangleF(0, 0, Width, Height), f);
        }

        private void OnFontChanged(object sender)
        {
            RebuildAppearance();
        }
    }
}
