using System.Drawing;
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;

namespace Bytescout.PDF
{
    /// <summary>
    /// Represents a radiobutton interactive element.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class RadioButton : ButtonField
    {
        private string exportValue;

        /// <summary>
        /// Gets a Bytescout.PDF.AnnotationType value that qualifies Bytescout.PDF.Field.
        /// </summary>
        public override AnnotationType Type
        {
            get { return AnnotationType.RadioButton; }
        }

        /// <summary>
        /// Gets or sets the state of a radio button interactive element, which is Checked or Unchecked.
        /// </summary>
        public bool Checked
        {
            get
            {
                if (dictionary["AS"] is PdfName2 p)
                    return p.GetValue() != "Off";

                if (dictionary["Parent"] is PdfDictionary2 d &&
                    d["V"] is PdfName2 v &&
                    exportValue == v.GetValue())
                    return true;

                if (dictionary["V"] is PdfName2 v2)
                    return v2.GetValue() != "Off";

                return false;
            }
            set
            {
                PdfName2 a = new PdfName2(value ? exportValue : "Off");
                PdfDictionary2 d = dictionary;

                d.Set("AS", a);
                PdfDictionary2 parent = dictionary["Parent"] as PdfDictionary2;
                if (parent == null)
                    return;
                parent.Set("DV", a);
                parent.Set("V", a);
            }
        }

        /// <summary>
        /// Gets or sets value of radio button interactive element when selected.
        /// </summary>
        public string ExportValue
        {
            get { return exportValue; }
            set
            {
                if (String.IsNullOrEmpty(value))
                    throw new System.ArgumentNullException();
                try
                {
                    PdfDictionary2 _root = dictionary["AP"] as PdfDictionary2;
                    PdfDictionary2 kids = _root["N"] as PdfDictionary2;
                    IChainNode oldAp = kids[exportValue];

                    kids.Remove(exportValue);

                    PdfDictionary2 helper = dictionary["Parent"] as PdfDictionary2;
                    if (helper != null)
                    {
                        PdfName2 v = helper["V"] as PdfName2;

                        if (v != null && v.GetValue() == exportValue)
                        {
                            helper.Set("V", new PdfName2(value));
                            helper.Set("DV", new PdfName2(value));
                        }
                    }

                    PdfName2 v2 = dictionary["AS"] as PdfName2;
                    if (v2 != null && v2.GetValue() == exportValue)
                        dictionary.Set("AS", new PdfName2(value));

                    exportValue = value;

                    kids.Set(exportValue, oldAp);
                }
                catch { }
            }
        }

        /// <summary>
        /// Create new <see cref="RadioButton"/> field.
        /// </summary>
        /// <param name="left">Coordinate, in default user space units, of the left edge of the checkbox in the specified page.</param>
        /// <param name="top">Coordinate, in default user space units, of the top edge of the checkbox in the specified page.</param>
        /// <param name="width">Width of the checkbox, in default user space units.</param>
        /// <param name="height">Height of the checkbox, in default user space units.</param>
        /// <param name="name">Required name of this form field.</param>
        /// <param name="exportValue">Required value of radio button interactive element when selected. Different RadioButton in group can have the same value.</param>
        public RadioButton(float left, float top, float width, float height, string name, string exportValue)
            : base(left, top, width, height, name, null)
        {
            if (String.IsNullOrEmpty(exportValue))
                throw new System.ArgumentNullException("exportValue");

            Characteristics.BorderColor = new ColorRGB(0, 0, 0);
            Radio = true;
            this.exportValue = exportValue;
            RefreshAppearance();
            NoToggleToOff = true;
            Checked = false;
        }

        /// <summary>
        /// Create new <see cref="RadioButton"/> field.
        /// </summary>
        /// <param name="boundingBox">Coordinates of rectangle, in default user space units, of radiobutton in the specified page.</param>
        /// <param name="name">Required name of this form field.</param>
        /// <param name="exportValue">Required value of radio button interactive element when selected. Different RadioButton in group can have the same value.</param>
        public RadioButton(System.Drawing.RectangleF boundingBox, string name, string exportValue)
            : this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height, name, exportValue)
        {
        }

        internal RadioButton(PdfDictionary2 dict, IDocumentAccessor doc)
            : base(dict, doc)
        {
            PdfDictionary2 d = dict["AP"] as PdfDictionary2;
            if (d == null)
            {
                exportValue = "Yes";
                return;
            }

            PdfDictionary2 array = d["N"] as PdfDictionary2;
            if (array == null)
            {
                exportValue = "Yes";
                return;
            }

            String[] a = array.GetKeys();
            if (a.Length == 0)
            {
                exportValue = "Yes";
                return;
            }

            if (a.Length == 1)
            {
                exportValue = a[0];
                return;
            }

            exportValue = a[0] == "Off" ? a[1] : a[0];
        }

        internal override Annotation CloneForPage(IDocumentAccessor newdoc, Page newpage)
        {
            if (linkedPage == null)
            {
                SetDocument(newdoc);
                SetPage(newpage, true);
                return this;
            }

            PdfDictionary2 newacroField = DictionaryCloner.CloneWithChild(dictionary);
            Field.CopyFieldEntries(dictionary, newacroField);

            RadioButton clone = new RadioButton(newacroField, newdoc);
            clone.SetPage(linkedPage, false);
            clone.SetPage(newpage, true);

            Field.CopyFieldActions(this, clone);

            return clone;
        }

        #region event handlers

        internal override void SetDocument(IDocumentAccessor doc)
        {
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
            PdfDictionary2 ap2 = new PdfDictionary2();
            GraphicsTemplate normalAppearance = new GraphicsTemplate(Width, Height, new float[] { 1, 0, 0, 1, 0, 0 });
            GraphicsTemplate offAppearance = new GraphicsTemplate(Width, Height, new float[] { 1, 0, 0, 1, 0, 0 });
            {
                DrawMainAppearance(normalAppearance);
                DrawMainAppearance(offAppearance);
                DrawDownAppearance(offAppearance);
                ap2.Set("Off", normalAppearance.GetContent());
                ap2.Set(exportValue, offAppearance.GetContent());
                ap.Set("N", ap2);
            }

            dictionary.Set("AP", ap);
        }

        private void DrawMainAppearance(GraphicsTemplate g)
        {
            if (BackgroundColor != null)
            {
                Brush b = new SolidBrush(BackgroundColor);

                g.DrawCircle(b, Width / 2, Height / 2, Math.Min(Width, Height) / 2 -
                    BorderWidth);
            }

            if (BorderColor != null)
            {
                Pen p = new SolidPen(BorderColor);
                p.Width = BorderWidth;
                g.DrawCircle(p, Width / 2, Height / 2, Math.Min(Width, Height) / 2 - BorderWidth);
            }
        }

        private void DrawDownAppearance(GraphicsTemplate g)
        {
            DeviceColor f = BorderColor;
            SolidBrush b = f != null ? new SolidBrush(BorderColor) : new SolidBrush();
            g.DrawCircle(b, Width / 2, Height / 2, Math.Min(Width, Height) / 4 - BorderWidth);
        }
    }
}
