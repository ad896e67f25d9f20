/*
 * Implements a check box form field whose checked state is kept in name entries of its PDF
 * dictionary, with the on-state name taken from the keys of its appearance dictionary. The Checked
 * getter reads the widget's own state entry first; otherwise it reads the field value, climbing
 * the parent chain when the widget has none. The setter writes three entries and, when the
 * document is reachable as a PageAccessor, visits the other check boxes with the same full name to
 * keep them consistent. RefreshAppearance rebuilds an unmarked and a marked appearance, and
 * CloneForPage reuses the instance until it is bound to a page, then makes a deep copy.
 */
using System;

namespace Bytescout.PDF
{
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
  public class CheckBox : ButtonField
  {

    public override AnnotationType Type { get { return AnnotationType.CheckBox; } }

    public bool Checked
    {
      get
      {
        // A state entry on the widget itself decides at once: any name other than the two
        // off-names counts as checked.
        PdfName2 state = dictionary[StringLookup.Get("001D1717130C02", 61342)] as PdfName2;
        if (state != null)
        {
          return state.GetValue() != StringLookup.Get("", 62094) && state.GetValue() != StringLookup.Get("", 58829);
        }
        // Without a state entry the field value is used. If the widget has no value but has a
        // parent entry, the loop climbs parents until one holds a value or has no further parent,
        // and the value found there may still be null, which gives false.
        PdfName2 fieldValue = dictionary[StringLookup.Get("1B1B0C1709", 58461)] as PdfName2;
        if (fieldValue == null && dictionary[StringLookup.Get("14000E08150019", 62924)] != null)
        {
          PdfDictionary2 parent = dictionary[StringLookup.Get("14000E08150019", 62924)] as PdfDictionary2;
          while (parent[StringLookup.Get("1B1B0C1709", 58461)] == null && parent[StringLookup.Get("14000E08150019", 62924)] != null)
            parent = parent[StringLookup.Get("14000E08150019", 62924)] as PdfDictionary2;
          fieldValue = parent[StringLookup.Get("1B1B0C1709", 58461)] as PdfName2;
        }
        if (fieldValue != null)
        {
          // An off value returns false before any on-state search is made.
          if (fieldValue.GetValue() == StringLookup.Get("", 62094) || fieldValue.GetValue() == StringLookup.Get("", 58829))
            return false;
          // Starts from the same name the value was just compared against, so without an
          // appearance dictionary the comparison below cannot match and the result is false.
          PdfName2 onState = new PdfName2(StringLookup.Get("", 62094));
          PdfDictionary2 appearance = dictionary[StringLookup.Get("1D1F0F1F1E0E", 59561)] as PdfDictionary2;
          if (appearance != null)
          {
            PdfDictionary2 normal = appearance[StringLookup.Get("010E0E1318000E02", 62136)] as PdfDictionary2;
            PdfDictionary2 down = appearance[StringLookup.Get("17161F1407", 63114)] as PdfDictionary2;
            // Candidates are the keys of the normal appearance sub-dictionary, or of the down one
            // when the normal one is absent or empty. The first key wins unless it is the excluded
            // name, then the second key, else a fixed fallback name; for keys {X, Y} where X is
            // the excluded name, Y becomes the on-state.
            string[] states = new string[0];
            if (normal != null && normal.Count > 0)
              states = normal.GetKeys();
            else if (down != null && down.Count > 0)
              states = down.GetKeys();
            if (states.Length != 0 && states[0] != StringLookup.Get("", 62094))
              onState = new PdfName2(states[0]);
            else if (states.Length > 1 && states[1] != StringLookup.Get("", 62094))
              onState = new PdfName2(states[1]);
            else
              onState = new PdfName2(StringLookup.Get("1B211429", 58635));
          }
          if (fieldValue.GetValue() == onState.GetValue())
          {
            return true;
          }
        }
        return false;
      }
      // Setting goes through SetChecked, which can also change other check boxes that share this
      // one's full name.
      set { SetChecked(value); }
    }

    private void SetChecked(bool isChecked)
    {
      // Starts as a placeholder name and keeps that value when no appearance key qualifies; the
      // checked branch below then writes a fixed default name instead.
      PdfName2 onState = new PdfName2("");
      PdfDictionary2 appearance = dictionary[StringLookup.Get("1A1E101D180C02", 59992)] as PdfDictionary2;
      if (appearance != null)
      {
        PdfDictionary2 normal = appearance[StringLookup.Get("1C1913130D1D", 60226)] as PdfDictionary2;
        PdfDictionary2 down = appearance[StringLookup.Get("081E1B100E", 62764)] as PdfDictionary2;
        string[] states = new string[0];
        if (normal != null && normal.Count > 0)
          states = normal.GetKeys();
        else if (down != null && down.Count > 0)
          states = down.GetKeys();
        // Same candidate rule as the getter (first key unless it is the off-name, then the second
        // key), but with no fallback name.
        if (states.Length != 0 && states[0] != StringLookup.Get("", 59300))
        {
          onState = new PdfName2(states[0]);
        }
        else if (states.Length > 1 && states[1] != StringLookup.Get("", 59300))
        {
          onState = new PdfName2(states[1]);
        }
      }
      // Each branch writes one name into all three entries, so after the call they agree with each
      // other.
      if (isChecked)
      {
        if (onState.GetValue() == "")
        {
          PdfName2 defaultOnState = new PdfName2(StringLookup.Get("03130E11103D", 60995));
          dictionary.Set(StringLookup.Get("1A130F1502140D00", 63631), defaultOnState);
          dictionary.Set(StringLookup.Get("17131F19", 60220), defaultOnState);
          dictionary.Set(StringLookup.Get("1A130F1502081E101419", 63406), defaultOnState);
        }
        else
        {
          dictionary.Set(StringLookup.Get("1A130F1502140D00", 63631), onState);
          dictionary.Set(StringLookup.Get("17131F19", 60220), onState);
          dictionary.Set(StringLookup.Get("1A130F1502081E101419", 63406), onState);
        }
      }
      else
      {
        PdfName2 offState = new PdfName2(StringLookup.Get("", 59300));
        dictionary.Set(StringLookup.Get("1A130F1502140D00", 63631), offState);
        dictionary.Set(StringLookup.Get("17131F19", 60220), offState);
        dictionary.Set(StringLookup.Get("1A130F1502081E101419", 63406), offState);
      }
      // Only when pageTree is a PageAccessor does the call scan every annotation on every page for
      // other CheckBox instances with the same FullName; otherwise only this widget changes.
      if (pageTree is PageAccessor)
      {
        PageAccessor pages = (PageAccessor)pageTree;
        int pageIndex = 0;
        while (pageIndex < pages.PageCount)
        {
          Page page = pages.GetPage(pageIndex);
          int annotationIndex = 0;
          while (annotationIndex < page.Annotations.Count)
          {
            if (page.Annotations[annotationIndex] is CheckBox)
            {
              CheckBox other = (CheckBox)(page.Annotations[annotationIndex]);
              if (other != this && other.FullName == FullName)
              {
                // The other widget's on-state is found with the same first-or-second-key rule, and
                // it keeps the placeholder when no key qualifies.
                PdfName2 otherOnState = new PdfName2("");
                PdfDictionary2 otherAppearance = other.dictionary[StringLookup.Get("1A1E101D180C02", 59992)] as PdfDictionary2;
                if (otherAppearance != null)
                {
                  PdfDictionary2 otherNormal = otherAppearance[StringLookup.Get("1C1913130D1D", 60226)] as PdfDictionary2;
                  PdfDictionary2 otherDown = otherAppearance[StringLookup.Get("081E1B100E", 62764)] as PdfDictionary2;
                  string[] otherStates = new string[0];
                  if (otherNormal != null && otherNormal.Count > 0)
                  {
                    otherStates = otherNormal.GetKeys();
                  }
                  else if (otherDown != null && otherDown.Count > 0)
                  {
                    otherStates = otherDown.GetKeys();
                  }
                  if (otherStates.Length != 0 && otherStates[0] != StringLookup.Get("", 59300))
                  {
                    otherOnState = new PdfName2(otherStates[0]);
                  }
                  else if (otherStates.Length > 1 && otherStates[1] != StringLookup.Get("", 59300))
                  {
                    otherOnState = new PdfName2(otherStates[1]);
                  }
                }
                // Widgets sharing both the name and a detected on-state mirror this one whether it
                // is checked or not, so two boxes with the same on-state turn on and off together.
                if (otherOnState.GetValue() != "" && otherOnState.GetValue() == onState.GetValue())
                {
                  if (isChecked)
                  {
                    other.dictionary.Set(StringLookup.Get("1A130F1502140D00", 63631), onState);
                    other.dictionary.Set(StringLookup.Get("17131F19", 60220), onState);
                    other.dictionary.Set(StringLookup.Get("1A130F1502081E101419", 63406), onState);
                  }
                  else
                  {
                    PdfName2 offState = new PdfName2(StringLookup.Get("", 59300));
                    other.dictionary.Set(StringLookup.Get("1A130F1502140D00", 63631), offState);
                    other.dictionary.Set(StringLookup.Get("17131F19", 60220), offState);
                    other.dictionary.Set(StringLookup.Get("1A130F1502081E101419", 63406), offState);
                  }
                }
                else
                {
                  // Widgets with a different or undetected on-state are switched off only when
                  // this one is checked, which gives radio-like exclusion; unchecking leaves them
                  // as they are.
                  if (isChecked)
                  {
                    PdfName2 offState = new PdfName2(StringLookup.Get("", 59300));
                    other.dictionary.Set(StringLookup.Get("1A130F1502140D00", 63631), offState);
                    other.dictionary.Set(StringLookup.Get("17131F19", 60220), offState);
                    other.dictionary.Set(StringLookup.Get("1A130F1502081E101419", 63406), offState);
                  }
                }
              }
            }
            annotationIndex++;
          }
          pageIndex++;
        }
      }
    }

    /// <summary>
    /// Creates a check box with no document. Checked = false runs SetChecked, which writes the
    /// off-name into the three state entries, and only then does RefreshAppearance replace the
    /// appearance dictionary.
    /// </summary>
    public CheckBox(float left, float top, float width, float height, string name) : base(left, top, width, height, name, null)
    {
      Characteristics.BorderColor = new ColorRGB(0, 0, 0);
      Checked = false;
      RefreshAppearance();
    }

    /// <summary>
    /// Passes the rectangle's Left, Top, Width and Height straight to the coordinate constructor.
    /// </summary>
    public CheckBox(System.Drawing.RectangleF boundingBox, string name) : this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height, name) { }

    /// <summary>
    /// Wraps an existing field dictionary without touching its state or appearance.
    /// </summary>
    internal CheckBox(PdfDictionary2 dictionary, IDocumentAccessor document) : base(dictionary, document) { }

    /// <summary>
    /// A check box that is not yet linked to a page takes the document and page and returns itself.
    /// Once it is linked, a deep copy of the dictionary plus the field entries backs a new
    /// instance, which is set to the original page and then to the target page before the actions
    /// are copied.
    /// </summary>
    internal override Annotation CloneForPage(IDocumentAccessor document, Page page)
    {
      if (linkedPage == null)
      {
        SetDocument(document);
        SetPage(page, true);
        return this;
      }
      PdfDictionary2 copy = DictionaryCloner.Clone(dictionary);
      Field.CopyFieldEntries(dictionary, copy);
      CheckBox checkBox = new CheckBox(copy, document);
      checkBox.SetPage(linkedPage, false);
      checkBox.SetPage(page, true);
      Field.CopyFieldActions(this, checkBox);
      return checkBox;
    }

    /// <summary>
    /// Rebinds pageTree, which SetChecked scans for same-named boxes, and passes the new document
    /// to each action that is not null.
    /// </summary>
    internal override void SetDocument(IDocumentAccessor document)
    {
      pageTree = document;
      if (OnMouseEnter != null)
      {
        OnMouseEnter.PropagateDocument(document);
      }
      if (OnMouseExit != null)
      {
        OnMouseExit.PropagateDocument(document);
      }
      if (OnMouseDown != null)
      {
        OnMouseDown.PropagateDocument(document);
      }
      if (OnMouseUp != null)
      {
        OnMouseUp.PropagateDocument(document);
      }
      if (OnReceiveFocus != null)
      {
        OnReceiveFocus.PropagateDocument(document);
      }
      if (OnLoseFocus != null)
      {
        OnLoseFocus.PropagateDocument(document);
      }
      if (OnPageOpen != null)
      {
        OnPageOpen.PropagateDocument(document);
      }
      if (OnPageClose != null)
      {
        OnPageClose.PropagateDocument(document);
      }
      if (OnPageVisible != null)
      {
        OnPageVisible.PropagateDocument(document);
      }
      if (OnPageInvisible != null)
      {
        OnPageInvisible.PropagateDocument(document);
      }
      if (OnKeyPressed != null)
      {
        OnKeyPressed.PropagateDocument(document);
      }
      if (OnBeforeFormatting != null)
      {
        OnBeforeFormatting.PropagateDocument(document);
      }
      if (OnChange != null)
      {
        OnChange.PropagateDocument(document);
      }
      if (OnOtherFieldChanged != null)
      {
        OnOtherFieldChanged.PropagateDocument(document);
      }
      if (OnActivated != null)
        OnActivated.PropagateDocument(document);
    }

    /// <summary>
    /// Rebuilds the appearance from scratch and replaces any loaded one. Two templates of the
    /// widget size with the identity matrix [1 0 0 1 0 0] both get background and border, only the
    /// second gets the check mark, and both go into one sub-dictionary stored under the appearance
    /// key.
    /// </summary>
    internal override void RefreshAppearance()
    {
      PdfDictionary2 appearance = new PdfDictionary2();
      PdfDictionary2 normal = new PdfDictionary2();
      GraphicsTemplate offTemplate = new GraphicsTemplate(Width, Height, new float[] { 1, 0, 0, 1, 0, 0 });
      GraphicsTemplate onTemplate = new GraphicsTemplate(Width, Height, new float[] { 1, 0, 0, 1, 0, 0 });
      DrawBackground(offTemplate);
      DrawBorder(offTemplate);
      DrawBackground(onTemplate);
      DrawBorder(onTemplate);
      DrawCheckMark(onTemplate);
      normal.Set(StringLookup.Get("041D120D0F", 59208), offTemplate.GetContent());
      normal.Set(StringLookup.Get("0C1F161F29", 61622), onTemplate.GetContent());
      appearance.Set(StringLookup.Get("041D1213130C", 59250), normal);
      dictionary.Set(StringLookup.Get("13111F1C160C02", 58350), appearance);
    }

    /// <summary>
    /// Draws one glyph string in ZapfDingbats, centred in the widget, using the border colour or
    /// black when no border colour is set.
    /// </summary>
    private void DrawCheckMark(GraphicsTemplate template)
    {
      StringFormat format = new StringFormat();
      format.HorizontalAlign = HorizontalAlign.Center;
      format.VerticalAlign = VerticalAlign.Center;
      Brush brush;
      if (BorderColor == null)
      {
        brush = new SolidBrush(new ColorRGB(0, 0, 0));
      }
      else
      {
        brush = new SolidBrush(BorderColor);
      }
      // Two units below the shorter side: a 20 by 14 widget gets size 12, and a side of 2 or less
      // gives zero or a negative size.
      float fontSize = Math.Min(Width, Height) - 2;
      Font font = new Font(StandardFonts.ZapfDingbats, fontSize);
      template.DrawString(StringLookup.Get("0B130F12258382E3", 61889), font, brush, new System.Drawing.RectangleF(0, 0, Width, Height), format);
    }
  }
}
