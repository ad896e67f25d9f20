using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class FileAttachmentAnnotation : MarkupAnnotation
	{
		private PdfDictionary embeddedFile;

		#region Public Properties

		/// <summary>
		/// Gets the annotation type represented by this object.
		/// </summary>
		public override AnnotationType Type
		{
			get
			{
				return AnnotationType.FileAttachment;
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
		/// Gets or sets the icon used to display the annotation.
		/// </summary>
		public FileAttachmentAnnotationIcon Icon
		{
			get
			{
				return PdfEnumMapper.PdfNameToFileAttachmentIcon(dictionary[StringLookup.agku("", 63305)] as PdfName2);
			}
			set
			{
				dictionary.Set(StringLookup.agku("", 60478), PdfEnumMapper.FileAttachmentIconToPdfName(value));
				this.RefreshAppearance();
			}
		}

		/// <summary>
		/// Gets the name of the attached file.
		/// </summary>
		public string FileName
		{
			get
			{
				PdfDictionary file = EmbeddedFile;
				if (file == null)
				{
					return "";
				}
				return file.Title;
			}
		}

		internal PdfDictionary EmbeddedFile
		{
			get
			{
				if (embeddedFile == null)
				{
					PdfDictionary2 obj = dictionary[StringLookup.agku("", 58690)] as PdfDictionary2;
					if (obj == null)
					{
						return null;
					}
					embeddedFile = new PdfDictionary(obj);
				}
				return embeddedFile;
			}
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Initializes a new instance of the FileAttachmentAnnotation class that has the
		/// specified bounding rectangle.
		/// </summary>
		/// <param name="fileName">
		/// The full path to the file being to attach.
		/// </param>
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
		public FileAttachmentAnnotation(string fileName, float left, float top, float width, float height)
			: base(left, top, width, height, null)
		{
			SetEmbeddedFile(new EmbeddedFile2(fileName));
			base.Color = new ColorRGB(0, 0, 255);
		}

		/// <summary>
		/// Initializes a new instance of the FileAttachmentAnnotation class that has the
		/// specified bounding rectangle.
		/// </summary>
		/// <param name="fileName">
		/// Full path to the file being to attach.
		/// </param>
		/// <param name="boundingBox">
		/// Annotation bounding rectangle.
		/// </param>
		public FileAttachmentAnnotation(string fileName, RectangleF boundingBox)
			: this(fileName, boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height)
		{
		}

		/// <summary>
		/// Initializes a new instance of the FileAttachmentAnnotation class that has the
		/// specified bounding rectangle.
		/// </summary>
		/// <param name="fileName">
		/// The file name (including its file extension) to attach.
		/// </param>
		/// <param name="stream">The stream used</param>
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
		public FileAttachmentAnnotation(Stream stream, string fileName, float left, float top, float width, float height)
			: base(left, top, width, height, null)
		{
			SetEmbeddedFile(new EmbeddedFile2(stream, fileName));
			base.Color = new ColorRGB(0, 0, 255);
		}

		/// <summary>
		/// Initializes a new instance of the FileAttachmentAnnotation class that has the
		/// specified bounding rectangle.
		/// </summary>
		/// <param name="fileName">
		/// The file name (including its file extension) to attach.
		/// </param>
		/// <param name="stream">The stream used</param>
		/// <param name="boundingBox">
		/// Annotation bounding rectangle.
		/// </param>
		public FileAttachmentAnnotation(Stream stream, string fileName, RectangleF boundingBox)
			: this(stream, fileName, boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height)
		{
		}

		internal FileAttachmentAnnotation(PdfDictionary2 itemDictionary, IDocumentAccessor document)
			: base(itemDictionary, document)
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Extracts the attached file from the containing PDF document and saves it to the specified file.
		/// </summary>
		/// <param name="fileName">The name of the file to save.</param>
		public void SaveEmbeddedFile(string fileName)
		{
			using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
			{
				WriteEmbeddedFile(fileStream);
			}
		}

		/// <summary>
		/// Saves the embedded file as a stream
		/// </summary>
		/// <param name="stream">Stream to which the embedded file should be saved</param>
		public void SaveEmbeddedFile(Stream stream)
		{
			WriteEmbeddedFile(stream);
		}

		#endregion

		#region Private Methods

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
				IChainNode node = dictionary[StringLookup.agku("", 59437)];
				if (node != null)
				{
					copy.Set(StringLookup.agku("", 59437), node.Clone());
				}
				IChainNode node2 = dictionary[StringLookup.agku("", 62291)];
				if (node2 != null)
				{
					copy.Set(StringLookup.agku("", 62291), node2.Clone());
				}
				result = new FileAttachmentAnnotation(copy, document);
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
			dictionary.Remove(StringLookup.agku("", 62648));
		}

		private void WriteEmbeddedFile(Stream stream)
		{
			try
			{
				PdfDictionary file = EmbeddedFile;
				PdfStream fileStream = (PdfStream)file.Dictionary[StringLookup.agku("", 63237)];
				fileStream.ApplyFilters();
				MemoryStream memoryStream = fileStream.GetStream();
				memoryStream.Position = 0L;
				memoryStream.WriteTo(stream);
			}
			catch
			{
			}
		}

		private void SetEmbeddedFile(PdfDictionary file)
		{
			dictionary.Set(StringLookup.agku("", 60311), new PdfName2(StringLookup.agku("", 63207)));
			embeddedFile = file;
			dictionary.Set(StringLookup.agku("", 59350), embeddedFile.GetDictionary());
		}

		#endregion
	}
}
