using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class CaretAnnotation : MarkupAnnotation
	{
		#region Public Properties

		/// <summary>
		/// Gets the annotation type represented by this object.
		/// </summary>
		public override AnnotationType Type
		{
			get
			{
				return AnnotationType.Caret;
			}
		}

		/// <summary>
		/// Gets or sets the X coordinate of this annotation's top left corner.
		/// </summary>
		public float Left
		{
			get
			{
				return ((Annotation)this).Left;
			}
			set
			{
				base.Left = value;
			}
		}

		/// <summary>
		/// Gets or sets the Y coordinate of this annotation's top left
		/// corner in the default user space.
		/// </summary>
		public float Top
		{
			get
			{
				return base.Top;
			}
			set
			{
				base.Top = value;
			}
		}

		/// <summary>
		/// Gets or sets the width of the annotation.
		/// </summary>
		public float Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				base.Width = value;
				this.RefreshAppearance();
			}
		}

		/// <summary>
		/// Gets or sets the height of the annotation.
		/// </summary>
		public float Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
				this.RefreshAppearance();
			}
		}

		/// <summary>
		/// Gets or sets the annotation's inner rectangle defining the location of the
		/// caret's text paragraph within the annotation rectangle.
		/// </summary>
		[ComVisible(false)]
		public RectangleF InnerRectangle
		{
			get
			{
				PdfArray array = dictionary[StringLookup.agku("", 59664)] as PdfArray;
				if (array != null)
				{
					try
					{
						float left = (float)((PdfNumber)array[0]).GetValue();
						float top = (float)((PdfNumber)array[1]).GetValue();
						float right = (float)((PdfNumber)array[2]).GetValue();
						float bottom = (float)((PdfNumber)array[3]).GetValue();
						return new RectangleF(left, top, Width - right - left, Height - bottom - top);
					}
					catch
					{
					}
				}
				return new RectangleF(0f, 0f, Width, Height);
			}
			set
			{
				PdfArray array = new PdfArray();
				array.Add(new PdfNumber(value.Left));
				array.Add(new PdfNumber(value.Top));
				array.Add(new PdfNumber(Width - (value.Left + value.Width)));
				array.Add(new PdfNumber(Height - value.Bottom));
				dictionary.Set(StringLookup.agku("", 60706), array);
				this.RefreshAppearance();
			}
		}

		/// <summary>
		/// Gets or sets the symbol associated with the caret annotation.
		/// </summary>
		public CaretSymbol Symbol
		{
			get
			{
				return PdfEnumMapper.PdfNameToCaretSymbol(dictionary[StringLookup.agku("", 63409)] as PdfName2);
			}
			set
			{
				dictionary.Set(StringLookup.agku("", 62860), PdfEnumMapper.CaretSymbolToPdfName(value));
				this.RefreshAppearance();
			}
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Initializes a new instance of the CaretAnnotation class that has the
		/// specified bounding rectangle.
		/// </summary>
		/// <param name="left">
		/// The annotation's left coordinate in the default user space.
		/// </param>
		/// <param name="top">
		/// The annotation's top coordinate in the default user space.
		/// </param>
		/// <param name="width">
		/// The width of the annotation in the default user space. 
		/// </param>
		/// <param name="height">
		/// The height of the annotation in the default user space. 
		/// </param>
		public CaretAnnotation(float left, float top, float width, float height)
			: base(left, top, width, height, null)
		{
			dictionary.Set(StringLookup.agku("", 58653), new PdfName2(StringLookup.agku("", 62008)));
			base.Color = new ColorRGB(0, 0, 255);
		}

		/// <summary>
		/// Initializes a new instance of the CaretAnnotation class that has the
		/// specified bounding rectangle.
		/// </summary>
		/// <param name="boundingBox">
		/// The rectangle defining this annotation's bounds in the default user space.
		/// </param>
		public CaretAnnotation(RectangleF boundingBox)
			: this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height)
		{
		}

		internal CaretAnnotation(PdfDictionary2 itemDictionary, IDocumentAccessor document)
			: base(itemDictionary, document)
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Creates a new annotation instance for the specified page that is a copy of this annotation.
		/// </summary>
		/// <param name="page">
		/// Page instance where the annotation will be copied to.
		/// </param>
		/// <returns>	
		/// New annotation instance for the specified page that is a copy of this annotation.
		/// </returns>
		internal override Annotation CloneForPage(IDocumentAccessor document, Page page)
		{
			Annotation result;
			if (linkedPage != null)
			{
				PdfDictionary2 copy = DictionaryCloner.Clone(dictionary);
				AnnotationDictionaryWriter.CopyEntries(dictionary, copy);
				string[] array = new string[2]
				{
					StringLookup.agku("", 59575),
					StringLookup.agku("", 63209)
				};
				foreach (string text in array)
				{
					IChainNode node = dictionary[text];
					if (node != null)
					{
						copy.Set(text, node.Clone());
					}
				}
				result = new CaretAnnotation(copy, document);
				result.SetPage(linkedPage, autoUpdateAnnotationAppearance: false);
			}
			else
			{
				this.SetDocument(document);
				result = this;
			}
			result.SetPage(page, autoUpdateAnnotationAppearance: true);
			return result;
		}

		internal override void SetDocument(IDocumentAccessor document)
		{
			pageTree = document;
		}

		internal override void RefreshAppearance()
		{
			dictionary.Remove(StringLookup.agku("", 57681));
		}

		#endregion
	}
}
