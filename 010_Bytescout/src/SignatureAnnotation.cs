/*
 * Builds signature widget annotations whose normal appearance draws a background, a border in one
 * of several styles, and text lines giving the signer, date, lock verb and location. Each public
 * constructor marks the dictionary as a Widget, sets ason, fills the drawing state, calls
 * BuildAppearance and only then stores the passed dictionary under FT. BuildAppearance replaces AP
 * with a dictionary holding just N, drawn in order by DrawBackground, DrawBorder and DrawText.
 * CreateCopy and AttachDocument move the annotation to another document or page and rebind its
 * appearance and anchor nodes to the new owner.
 */
using System;
using System.Text;
using Bytescout.PDF;

internal class SignatureAnnotation : ConnectorShape
{
   private Font2 font;

   private Brush2 textColor;

   private string signerName;

   private string lockVerb;

   private string reason;

   private string location;

   /// <summary>
   /// Only the positioned constructors set drawContent. The first constructor leaves it false, so
   /// its N appearance has nothing drawn.
   /// </summary>
   private bool drawContent = false;

   /// <summary>
   /// Null makes DrawText print DateTime.Now at each rebuild instead of a fixed date.
   /// </summary>
   private DateTime? signDate = null;

   public override AnnotationType Type
   {
      get
      {
         return AnnotationType.Signature;
      }
   }

   public SignatureAnnotation(string value, PdfDictionary dictionary)
      : base(0f, 0f, 0f, 0f, value, (PdfDocument2)null)
   {
      this.dictionary.Set("Subtype", new PdfName("Widget"));
      ason = 132u;
      BuildAppearance();
      this.dictionary.Set("FT", dictionary);
   }

   public SignatureAnnotation(float left, float top, float width, float height, string value, PdfDictionary dictionary)
      : base(left, top, width, height, value, (PdfDocument2)null)
   {
      this.dictionary.Set("Subtype", new PdfName("Widget"));
      ason = 132u;
      drawContent = true;
      font = new Font2(StandardFonts.Helvetica, 12f);
      textColor = new RgbColor(0, 0, 0);
      BorderColor = new RgbColor(0, 0, 0);
      BuildAppearance();
      this.dictionary.Set("FT", dictionary);
   }

   /// <summary>
   /// Chains with DateTime.Now, so the date is fixed when the annotation is constructed and stays
   /// the same across rebuilds.
   /// </summary>
   public SignatureAnnotation(float left, float top, float width, float height, string value, PdfDictionary dictionary, string lockVerb, string reason, string location)
      : this(left, top, width, height, value, dictionary, lockVerb, reason, location, DateTime.Now)
   {
   }

   public SignatureAnnotation(float left, float top, float width, float height, string value, PdfDictionary dictionary, string lockVerb, string reason, string location, DateTime? date)
      : base(left, top, width, height, value, (PdfDocument2)null)
   {
      this.dictionary.Set("Subtype", new PdfName("Widget"));
      ason = 132u;
      // The signer name comes from the FT entry of the passed dictionary, before that dictionary
      // is itself stored under FT. A null entry leaves signerName null, and a non-null value that
      // is not a PdfString makes the cast throw.
      PdfString nameString = (PdfString)dictionary["FT"];
      if (nameString != null)
      {
         signerName = nameString.ToString();
      }
      this.lockVerb = lockVerb;
      this.reason = reason;
      this.location = location;
      if (date.HasValue)
      {
         signDate = date.Value;
      }

      drawContent = true;
      font = new Font2(StandardFonts.Helvetica, 12f);
      textColor = new RgbColor(0, 0, 0);
      BorderColor = new RgbColor(0, 0, 0);
      // Called after every drawing field above is assigned, since DrawText and DrawTextBlock read
      // font, textColor and the text fields.
      BuildAppearance();
      this.dictionary.Set("FT", dictionary);
   }

   internal SignatureAnnotation(PdfDictionary dictionary, PdfDocument2 document)
      : base(dictionary, document)
   {
   }

   internal override Annotation CreateCopy(PdfDocument2 document, PdfPage page)
   {
      // An annotation not yet on a page is not copied: this instance itself is attached to the
      // page and document and returned.
      if (linkedPage == null)
      {
         SetPage(page, false);
         AttachDocument(document);
         return this;
      }

      // Otherwise the dictionary is cloned and a new instance is built over the clone. Of this
      // class's own fields, only font is assigned directly; the rest go through
      // ConnectorShape.CopyFrom.
      PdfDictionary dictionary = DictionaryCloner.Clone(this.dictionary);
      ConnectorShape.CopyPropertiesTo(this.dictionary, dictionary);
      SignatureAnnotation result = new SignatureAnnotation(dictionary, document);
      result.SetPage(linkedPage, false);
      result.SetPage(page, true);
      result.font = font;

      ConnectorShape.CopyFrom(this, result);
      return result;
   }

   internal override void AttachDocument(PdfDocument2 document)
   {
      // asoq is assigned before any appearance getter is read. Each getter may load its node from
      // the dictionary on first access, and then each non-null node, anchor and the appearance
      // stream gets SetOwner(document).
      asoq = document;
      if (NormalAppearance != null)
      {
         NormalAppearance.SetOwner(document);
      }

      if (HoverAppearance != null)
      {
         HoverAppearance.SetOwner(document);
      }

      if (PressedAppearance != null)
      {
         PressedAppearance.SetOwner(document);
      }

      if (DisabledAppearance != null)
      {
         DisabledAppearance.SetOwner(document);
      }

      if (ActiveAppearance != null)
      {
         ActiveAppearance.SetOwner(document);
      }

      if (FocusAppearance != null)
      {
         FocusAppearance.SetOwner(document);
      }

      if (CheckedAppearance != null)
      {
         CheckedAppearance.SetOwner(document);
      }

      if (UncheckedAppearance != null)
      {
         UncheckedAppearance.SetOwner(document);
      }

      if (IndeterminateAppearance != null)
      {
         IndeterminateAppearance.SetOwner(document);
      }

      if (PressedCheckAppearance != null)
      {
         PressedCheckAppearance.SetOwner(document);
      }

      if (LeftAnchor != null)
      {
         LeftAnchor.SetOwner(document);
      }

      if (TopAnchor != null)
      {
         TopAnchor.SetOwner(document);
      }

      if (RightAnchor != null)
      {
         RightAnchor.SetOwner(document);
      }

      if (BottomAnchor != null)
      {
         BottomAnchor.SetOwner(document);
      }

      if (AppearanceStream != null)
      {
         AppearanceStream.SetOwner(document);
      }
   }

   internal override void BuildAppearance()
   {
      // A fresh AP dictionary replaces any existing one, so only the N appearance survives a
      // rebuild. With drawContent false, N holds the builder's output with nothing drawn.
      PdfDictionary appearance = new PdfDictionary();
      // The builder is given the identity matrix (1, 0, 0, 1, 0, 0).
      AppearanceBuilder builder = new AppearanceBuilder(Height, Height == Height ? Height : Height, new float[6] { 1f, 0f, 0f, 1f, 0f, 0f });
      if (drawContent)
      {
         DrawBackground(builder);
         DrawBorder(builder);
         DrawText(builder);
      }

      appearance.Set("N", builder.aios());
      dictionary.Set("AP", appearance);
   }

   private void DrawBackground(AppearanceBuilder builder)
   {
      // Skipped when no background color is set; otherwise it fills the full Width by Height box.
      if (BackgroundColor != null)
      {
         PaintBase value = new TintedColor(BackgroundColor);
         builder.agvy(value, new System.Drawing.RectangleF(0f, 0f, Width, Height));
      }
   }

   private void DrawBorder(AppearanceBuilder builder)
   {
      if (BorderColor != null)
      {
         PaintBase2 pen = new ColoredPaint(BorderColor);
         pen.LineWidth = Border.Thickness;
         // Style apqt draws only one line along the top edge, lowered by half the pen width so the
         // stroke stays inside the box. With thickness 2 and Height 40, the line sits at y = 39.
         if (Border.Caption == BorderStyle2.apqt)
         {
            builder.agvt(pen, 0f, Height - pen.LineWidth / 2f, Width, Height - pen.LineWidth / 2f);
            return;
         }

         // Every other style strokes a rectangle inset by half the pen width, so the whole stroke
         // lies inside the box. Thickness 2, Width 100 and Height 40 give (1, 1, 98, 38).
         System.Drawing.RectangleF rectangle = new System.Drawing.RectangleF(pen.LineWidth / 2f, pen.LineWidth / 2f, Width - pen.LineWidth, Height - pen.LineWidth);
         if (Border.Caption == BorderStyle2.apqq)
         {
            // Style apqq sets the pen's PaintColor from Border.Dashes before stroking.
            pen.PaintColor = Border.Dashes;
         }

         builder.agvw(pen, rectangle);
         if (Border.Caption == BorderStyle2.apqs)
         {
            // Style apqs adds gray lines along the bottom and left edges, each 1.5 pen widths in
            // from its edge.
            PaintBase2 shadowPen = new ColoredPaint(new RgbColor(128, 128, 128));
            shadowPen.LineWidth = Border.Thickness;
            builder.agvt(shadowPen, shadowPen.LineWidth, 1.5f * shadowPen.LineWidth, Width - shadowPen.LineWidth, 1.5f * shadowPen.LineWidth);
            builder.agvt(shadowPen, 1.5f * shadowPen.LineWidth, 1.5f * shadowPen.LineWidth, 1.5f * shadowPen.LineWidth, Height - shadowPen.LineWidth);
         }

         if (Border.Caption == BorderStyle2.apqs || Border.Caption == BorderStyle2.apqr)
         {
            // For apqs and apqr, a light gray band is filled along the top and right edges,
            // between one and two thicknesses in. With thickness 1, Width 100 and Height 40, the
            // points are (1,39), (2,38), (98,38), (98,2), (99,1) and (99,39).
            float thickness = Border.Thickness;
            PathBuilder path = new PathBuilder();
            path.MoveTo(thickness, Height - thickness);
            path.LineTo(2f * thickness, Height - 2f * thickness);
            path.LineTo(Width - 2f * thickness, Height - 2f * thickness);
            path.LineTo(Width - 2f * thickness, 2f * thickness);
            path.LineTo(Width - thickness, thickness);
            path.LineTo(Width - thickness, Height - thickness);
            path.ClosePath();
            PaintBase value = new TintedColor(new RgbColor(192, 192, 192));
            builder.agxe(value, path);
         }
      }
   }

   private void DrawText(AppearanceBuilder builder)
   {
      StringBuilder stringBuilder = new StringBuilder();
      // The signer line is added only for a non-empty name, while a date line is always added. The
      // date uses DateTime.Now when signDate is null and is formatted by the default DateTime
      // string conversion of the current culture.
      if (signerName != null)
      {
         if (signerName != "")
         {
            stringBuilder.Append("Signed By : " + signerName + "\n");
         }
      }

      if (!signDate.HasValue)
      {
         stringBuilder.Append("Date : " + DateTime.Now + "\n");
      }
      else
      {
         stringBuilder.Append("Date : " + signDate + "\n");
      }

      if (lockVerb != null && lockVerb != "")
      {
         stringBuilder.Append("Locked : " + lockVerb + "\n");
      }

      if (location != null && location != "")
      {
         // The location line has no trailing newline because it is written last.
         stringBuilder.Append("Location : " + location);
      }

      string text = stringBuilder.ToString();
      if (!string.IsNullOrEmpty(text))
      {
         builder.agxu();
         builder.agxq(1f, 0f, 0f, 1f, 0f, Height);
         DrawTextBlock(text, builder);
         builder.agxv();
      }
   }

   private void DrawTextBlock(string text, AppearanceBuilder builder)
   {
      // The text inset is twice the border thickness, doubled again for apqr and apqs. For
      // example, thickness 1 with apqs gives a margin of 4 and a text box of (4, 6.5, Width - 8,
      // Height - 8).
      float margin = Border.Thickness * 2f;
      BorderStyle2 style = Border.Caption;
      if (style == BorderStyle2.apqr || style == BorderStyle2.apqs)
      {
         margin *= 2f;
      }

      // The text is aligned to the top left of that box.
      Settings settings = new Settings();
      settings.Fill = VerticalAlignment.Top;
      settings.Direction = HorizontalAlignment.Left;
      builder.agvn(text, font, new TintedColor(textColor), new System.Drawing.RectangleF(margin, margin + 2.5f, Width - 2f * margin, Height - 2f * margin), settings);
   }
}
