/*
 * Represents a freehand ink markup annotation whose strokes live in the dictionary's "InkList"
 * array and whose border lives in "BS". Both are exposed through wrappers that loaded annotations
 * create on first access. Changes to strokes or border reach this class through InkList and
 * AnnotationBorderStyle callbacks, and each change drops the stored "AP" appearance. CloneForPage
 * either attaches a still-unplaced annotation to a page, converting its points, or builds a
 * separate copy for another page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
namespace Bytescout.PDF
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class InkAnnotation : MarkupAnnotation
    {
        private AnnotationBorderStyle borderStyle;
        /// <summary>
        /// Shares its storage with the dictionary, so edits through it change the stored data.
        /// </summary>
        private InkList inkList;
        public override AnnotationType Type
        {
            get
            {
                return AnnotationType.Ink;
            }
        }
        public InkList InkList
        {
            get
            {
                // An absent "InkList" entry is created empty and stored, so later additions land
                // in the dictionary. The wrapper uses the linked page, so its points read and
                // write in that page's coordinates.
                if (inkList == null)
                {
                    PdfArray storage = dictionary["InkList"] as PdfArray;
                    if (storage == null)
                    {
                        storage = new PdfArray();
                        dictionary.Set("InkList", storage);
                    }
                    inkList = new InkList(storage, linkedPage);
                    inkList.InkListChanged += new ChangeCallback(OnInkListChanged);
                }
                return inkList;
            }
        }
        public AnnotationBorderStyle BorderStyle
        {
            get
            {
                if (borderStyle == null)
                {
                    LoadBorderStyle();
                }
                return borderStyle;
            }
        }
        /// <summary>
        /// Creates a new instance of the <see cref="InkAnnotation"/> object with the specified <paramref name="inkList"/>.
        /// </summary>
        public InkAnnotation(InkList inkList)
            : base(null)
        {
            // A list already bound to a page is copied stroke by stroke: ToArray returns its
            // points in that page's coordinates, and the page-less copy keeps those values,
            // leaving the caller's list untouched. An unbound list is adopted, so the caller's
            // later edits change this annotation.
            if (inkList == null)
                throw new ArgumentNullException();
            if (inkList.OwnerPage != null)
            {
                this.inkList = new InkList();
                for (int arrayIndex = 0; arrayIndex < inkList.Count; arrayIndex++)
                    this.inkList.AddArray(new PointsArray(inkList[arrayIndex].ToArray()));
            }
            else
                this.inkList = inkList;
            this.inkList.InkListChanged += new ChangeCallback(this.OnInkListChanged);
            this.dictionary.Set("Subtype", new PdfName2("Ink"));
            this.dictionary.Set("InkList", this.inkList.Storage);
            this.borderStyle = new AnnotationBorderStyle();
            this.dictionary.Set("BS", this.borderStyle.GetStore());
            this.Color = new ColorRGB(0, 0, 0);
        }
        internal InkAnnotation(PdfDictionary2 b, IDocumentAccessor i)
            : base(b, i)
        {
        }
        internal override Annotation CloneForPage(IDocumentAccessor owner, Page page)
        {
            // An annotation not yet on any page is placed itself rather than copied.
            if (this.linkedPage == null)
            {
                this.SetDocument(owner);
                this.SetPage(page, true);
                InkList list = this.InkList;
                // Each stroke is read with whatever owner page it has, then cleared, bound to the
                // page and refilled, so the setter converts the points into the page's stored
                // coordinates. Binding before reading would return already-converted values.
                for (int arrayIndex = 0; arrayIndex < list.Count; arrayIndex++)
                {
                    PointF[] points = list[arrayIndex].ToArray();
                    list[arrayIndex].Clear();
                    list[arrayIndex].OwnerPage = page;
                    list[arrayIndex].AddRange(points);
                }
                // Arrays added to the list later also get this page.
                list.OwnerPage = page;
                return this;
            }
            else
            {
                // A placed annotation is copied into a new dictionary, with its own border
                // dictionary from CloneKeys.
                PdfDictionary2 copy = DictionaryCloner.Clone(this.dictionary);
                AnnotationDictionaryWriter.CopyEntries(this.dictionary, copy);
                PdfDictionary2 border = this.dictionary["BS"] as PdfDictionary2;
                if (border != null)
                    copy.Set("BS", AnnotationBorderStyle.CloneKeys(border));
                // Each "Path" segment is laid out from the source page box into the target page
                // box; non-array entries are dropped from the copy.
                PdfArray path = this.dictionary["Path"] as PdfArray;
                if (path != null)
                {
                    PdfArray layout = new PdfArray();
                    for (int pathIndex = 0; pathIndex < path.Count; pathIndex++)
                    {
                        PdfArray segment = path[pathIndex] as PdfArray;
                        if (segment != null)
                            layout.Add(PathLayout.LayoutPoints(segment, (this.linkedPage == null ? new RectangleF() : this.linkedPage.PageBox), page.PageBox, this.linkedPage == null));
                    }
                    copy.Set("Path", layout);
                }
                InkAnnotation clone = new InkAnnotation(copy, owner);
                clone.SetPage(this.linkedPage, false);
                clone.SetPage(page, true);
                return clone;
            }
        }
        internal override void SetDocument(IDocumentAccessor b)
        {
            this.pageTree = b;
        }
        /// <summary>
        /// Removes the stored appearance dictionary so no outdated appearance stays with changed
        /// strokes or border.
        /// </summary>
        internal override void RefreshAppearance()
        {
            this.dictionary.Remove("AP");
        }
        /// <summary>
        /// Wraps an existing "BS" dictionary or creates and stores one, then subscribes so border
        /// changes also drop the appearance.
        /// </summary>
        private void LoadBorderStyle()
        {
            PdfDictionary2 border = this.dictionary["BS"] as PdfDictionary2;
            if (border != null)
            {
                this.borderStyle = new AnnotationBorderStyle(border);
            }
            else
            {
                this.borderStyle = new AnnotationBorderStyle();
                this.dictionary.Set("BS", this.borderStyle.GetStore());
            }
            borderStyle.Changed += new CompletionCallback(OnBorderStyleChanged);
        }
        private void OnBorderStyleChanged(object sender)
        {
            this.RefreshAppearance();
        }
        private void OnInkListChanged(object sender)
        {
            this.RefreshAppearance();
        }
    }
}
