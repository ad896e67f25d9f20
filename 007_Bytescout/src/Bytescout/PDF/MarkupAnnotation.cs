using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// Base class of the markup annotations (text, shapes, text markup, stamps...): they have an
	/// author, a subject, an opacity and may have a popup annotation that shows their text.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public abstract class MarkupAnnotation : Annotation
	{
		internal global::TextAnnotation2 popupAnnot;

		internal MarkupAnnotation(IDocumentAccessor document) : base(0f, 0f, 0f, 0f, document)
		{
		}

		internal MarkupAnnotation(float left, float top, float width, float height, IDocumentAccessor document)
			: base(left, top, width, height, document)
		{
		}

		internal MarkupAnnotation(PdfDictionary2 dictionary, IDocumentAccessor document) : base(dictionary, document)
		{
			PdfDictionary2 popup = dictionary["Popup"] as PdfDictionary2;
			if (popup != null)
				popupAnnot = new global::TextAnnotation2(popup, document);
		}

		/// <summary>
		/// Gets or sets the author (title) of the annotation.
		/// </summary>
		public string Author
		{
			get
			{
				PdfString text = dictionary["T"] as PdfString;
				return text == null ? "" : text.ToString();
			}
			set { dictionary.Set("T", new PdfString(value ?? "")); }
		}

		/// <summary>
		/// Gets or sets the subject of the annotation.
		/// </summary>
		public string Subject
		{
			get
			{
				PdfString text = dictionary["Subj"] as PdfString;
				return text == null ? "" : text.ToString();
			}
			set { dictionary.Set("Subj", new PdfString(value ?? "")); }
		}

		/// <summary>
		/// Gets or sets the opacity in percent (0 to 100).
		/// </summary>
		public float Opacity
		{
			get
			{
				PdfNumber number = dictionary["CA"] as PdfNumber;
				return number == null ? 100f : (float)number.GetValue() * 100f;
			}
			set
			{
				if (value < 0 || value > 100)
					throw new PDFOpacityException();
				dictionary.Set("CA", new PdfNumber(value / 100f));
				RefreshAppearance();
			}
		}
	}
}
