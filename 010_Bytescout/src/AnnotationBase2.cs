/*
 * Gives PDF form-style annotations a property layer over their underlying PdfDictionary. It covers
 * position and size, colors and border held in lazily created BS and MK sub-dictionaries, and a
 * set of appearance nodes each bound to one key of the AP dictionary. Getters read from the
 * dictionary on first use and cache the wrapper in a field, and setters write back into the
 * dictionary so the two stay in step. Size, color and border setters call BuildAppearance after
 * storing the value, so the drawing can be rebuilt from the new state. Every appearance property
 * goes through StoreAppearance, LoadAppearance and SetAppearanceField, which share one
 * key-to-field mapping.
 */
using Bytescout.PDF;

internal abstract class AnnotationBase2 : Annotation
{
   /// <summary>
   /// Wrappers over the BS and MK sub-dictionaries, null until first read through Border or
   /// ColorSettings.
   /// </summary>
   private FormFieldState border;

   private AnnotationState colorSettings;

   /// <summary>
   /// Cached appearance nodes, one per AP key. A null field means the node is not yet loaded or
   /// absent from AP, so its getter looks again on each read.
   /// </summary>
   private FormNode normalAppearance;

   private FormNode hoverAppearance;

   private FormNode pressedAppearance;

   private FormNode disabledAppearance;

   private FormNode activeAppearance;

   private FormNode focusAppearance;

   private FormNode checkedAppearance;

   private FormNode uncheckedAppearance;

   private FormNode indeterminateAppearance;

   private FormNode pressedCheckAppearance;

   private FormNode appearanceStream;

   /// <summary>
   /// The position setters only store the value. Unlike the size, color and border setters below,
   /// they do not rebuild the appearance.
   /// </summary>
   public float X
   {
      get
      {
         return left;
      }
      set
      {
         left = value;
      }
   }

   public float Y
   {
      get
      {
         return top;
      }
      set
      {
         top = value;
      }
   }

   public float Width
   {
      get
      {
         return width;
      }
      set
      {
         width = value;
         // Rebuilding here keeps the drawn appearance matched to the new size, and every setter
         // from here through BorderWidth follows the same pattern.
         BuildAppearance();
      }
   }

   public float Height
   {
      get
      {
         return height;
      }
      set
      {
         height = value;
         BuildAppearance();
      }
   }

   public Brush2 BackgroundColor
   {
      get
      {
         // The background color is kept in ColorSettings.Action and the border color in
         // ColorSettings.Destination, so both live in the MK sub-dictionary.
         return ColorSettings.Action;
      }
      set
      {
         ColorSettings.Action = value;
         BuildAppearance();
      }
   }

   public Brush2 BorderColor
   {
      get
      {
         return ColorSettings.Destination;
      }
      set
      {
         ColorSettings.Destination = value;
         BuildAppearance();
      }
   }

   public BorderStyle2 BorderStyle
   {
      get
      {
         // Style and width live in the BS wrapper, and reading either one creates BS in the
         // dictionary if it was missing.
         return Border.Caption;
      }
      set
      {
         Border.Caption = value;
         BuildAppearance();
      }
   }

   public int BorderWidth
   {
      get
      {
         // The int cast truncates toward zero, so a stored thickness of 1.7 reads back as 1.
         return (int)Border.Thickness;
      }
      set
      {
         Border.Thickness = value;
         BuildAppearance();
      }
   }

   public FormNode AppearanceStream
   {
      get
      {
         // The node is loaded once from the entry under 67444276, and only when that entry is a
         // dictionary. Otherwise null is returned and the lookup repeats on the next read.
         if (appearanceStream == null)
         {
            if (dictionary[67444276] is PdfDictionary value)
            {
                appearanceStream = FormNode.Create(value, asoq);
            }
         }

         return appearanceStream;
      }
      set
      {
         if (value != null)
         {
             // The result of CopyFor(asoq), not the caller's node, is cached, and its dictionary
             // is written into the entry.
             appearanceStream = value.CopyFor(asoq);
             dictionary.Set(67444276, appearanceStream.GetDictionary());
         }
         else
         {
             // Null clears both the cache and the dictionary entry.
             appearanceStream = null;
             dictionary.Remove(67444276);
         }
      }
   }

   /// <summary>
   /// The AP key strings differ from the property names: disabled uses Off, active On, focus Yes,
   /// checked Selected, and so on. SetAppearanceField holds the same mapping, and the two must
   /// change together.
   /// </summary>
   public FormNode NormalAppearance
   {
      get
      {
         if (normalAppearance == null)
         {
            // LoadAppearance fills the field only if AP holds a dictionary under N; otherwise this
            // getter returns null.
            LoadAppearance("N");
         }

         return normalAppearance;
      }
      set
      {
         StoreAppearance(value, "N");
      }
   }

   public FormNode HoverAppearance
   {
      get
      {
         if (hoverAppearance == null)
         {
            LoadAppearance("R");
         }

         return hoverAppearance;
      }
      set
      {
         StoreAppearance(value, "R");
      }
   }

   public FormNode PressedAppearance
   {
      get
      {
         if (pressedAppearance == null)
         {
            LoadAppearance("D");
         }

         return pressedAppearance;
      }
      set
      {
         StoreAppearance(value, "D");
      }
   }

   public FormNode DisabledAppearance
   {
      get
      {
         if (disabledAppearance == null)
         {
            LoadAppearance("Off");
         }

         return disabledAppearance;
      }
      set
      {
         StoreAppearance(value, "Off");
      }
   }

   public FormNode ActiveAppearance
   {
      get
      {
         if (activeAppearance == null)
         {
            LoadAppearance("On");
         }

         return activeAppearance;
      }
      set
      {
         StoreAppearance(value, "On");
      }
   }

   public FormNode FocusAppearance
   {
      get
      {
         if (focusAppearance == null)
         {
            LoadAppearance("Yes");
         }

         return focusAppearance;
      }
      set
      {
         StoreAppearance(value, "Yes");
      }
   }

   public FormNode CheckedAppearance
   {
      get
      {
         if (checkedAppearance == null)
         {
            LoadAppearance("Selected");
         }

         return checkedAppearance;
      }
      set
      {
         StoreAppearance(value, "Selected");
      }
   }

   public FormNode UncheckedAppearance
   {
      get
      {
         if (uncheckedAppearance == null)
         {
            LoadAppearance("Checked");
         }

         return uncheckedAppearance;
      }
      set
      {
         StoreAppearance(value, "Checked");
      }
   }

   public FormNode IndeterminateAppearance
   {
      get
      {
         if (indeterminateAppearance == null)
         {
            LoadAppearance("Star");
         }

         return indeterminateAppearance;
      }
      set
      {
         StoreAppearance(value, "Star");
      }
   }

   public FormNode PressedCheckAppearance
   {
      get
      {
         if (pressedCheckAppearance == null)
         {
            LoadAppearance("Circle");
         }

         return pressedCheckAppearance;
      }
      set
      {
         StoreAppearance(value, "Circle");
      }
   }

   internal FormFieldState Border
   {
      get
      {
         // LoadBorder always assigns the field, either by wrapping an existing BS dictionary or by
         // creating one, so Border is never null after first access.
         if (border == null)
         {
            LoadBorder();
         }

         return border;
      }
   }

   internal AnnotationState ColorSettings
   {
      get
      {
         if (colorSettings == null)
         {
            LoadColorSettings();
         }

         return colorSettings;
      }
   }

   /// <summary>
   /// New annotations get an F entry at construction. The constructor that takes a dictionary
   /// leaves the loaded entries as they are.
   /// </summary>
   internal AnnotationBase2(float left, float top, float width, float height, PdfDocument2 parentPageAnnots)
      : base(left, top, width, height, parentPageAnnots)
   {
      dictionary.Set("F", new PdfName(0L));
   }

   internal AnnotationBase2(PdfDictionary dictionary, PdfDocument2 document)
      : base(dictionary, document)
   {
   }

   /// <summary>
   /// Reuses the BS sub-dictionary when present. Otherwise it creates a default FormFieldState and
   /// stores its GetStore result under BS, so the annotation dictionary has a BS entry from the
   /// first access on.
   /// </summary>
   private void LoadBorder()
   {
      PdfDictionary dictionary = this.dictionary["BS"] as PdfDictionary;
      if (dictionary != null)
      {
         border = new FormFieldState(dictionary);
         return;
      }

      border = new FormFieldState();
      this.dictionary.Set("BS", border.GetStore());
   }

   /// <summary>
   /// Follows the same scheme as LoadBorder for the MK entry that backs ColorSettings.
   /// </summary>
   private void LoadColorSettings()
   {
      PdfDictionary dictionary = this.dictionary["MK"] as PdfDictionary;
      if (dictionary != null)
      {
         colorSettings = new AnnotationState(dictionary);
         return;
      }

      colorSettings = new AnnotationState();
      this.dictionary.Set("MK", colorSettings.GetStore());
   }

   private void LoadAppearance(string key)
   {
      // Both AP and the key's entry must be dictionaries. A missing AP, a missing key or any other
      // value type leaves the field null.
      if (dictionary["AP"] is PdfDictionary appearances && appearances[key] is PdfDictionary entry)
      {
         SetAppearanceField(FormNode.Create(entry, asoq), key);
      }
   }

   private void StoreAppearance(FormNode node, string key)
   {
      if (node != null)
      {
         FormNode copy = node.CopyFor(asoq);
         SetAppearanceField(copy, key);
         // AP is created on demand, so the first stored appearance adds it and later ones reuse
         // it.
         if (!(dictionary["AP"] is PdfDictionary))
         {
            dictionary.Set("AP", new PdfDictionary());
         }

         ((PdfDictionary)dictionary["AP"]).Set(key, copy.GetDictionary());
      }
      else
      {
         // Removing an appearance clears its cache field. The whole AP entry is dropped once its
         // atyd is zero, for example after removing N from an AP that held only N.
         SetAppearanceField(null, key);
         if (dictionary["AP"] is PdfDictionary)
         {
            ((PdfDictionary)dictionary["AP"]).Remove(key);
            if (((PdfDictionary)dictionary["AP"]).atyd == 0)
            {
               dictionary.Remove("AP");
            }
         }
      }
   }

   private void SetAppearanceField(FormNode node, string key)
   {
      // Unknown keys match no case and leave every field unchanged, so any key added to the
      // properties needs a case here.
      switch (key)
      {
         case "D":
            pressedAppearance = node;
            break;
         case "N":
            normalAppearance = node;
            break;
         case "Off":
            disabledAppearance = node;
            break;
         case "On":
            activeAppearance = node;
            break;
         case "R":
            hoverAppearance = node;
            break;
         case "Star":
            indeterminateAppearance = node;
            break;
         case "Circle":
            pressedCheckAppearance = node;
            break;
         case "Selected":
            checkedAppearance = node;
            break;
         case "Yes":
            focusAppearance = node;
            break;
         case "Checked":
            uncheckedAppearance = node;
            break;
      }
   }
}
