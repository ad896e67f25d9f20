using System.Collections.Generic;
using System.Drawing;

namespace Bytescout.PDF
{
	/// <summary>
	/// The summary of a document written as JSON by DocumentSummaryUtils: information entries,
	/// page count and size, bookmarks, security and permissions, attachments and, on request,
	/// the form fields.
	/// </summary>
	public class DocumentSummary
	{
		public int PageCount { get; set; }

		public string Author { get; set; }

		public string Title { get; set; }

		public string Producer { get; set; }

		public string Subject { get; set; }

		public string CreationDate { get; set; }

		public string ModificationDate { get; set; }

		public string Bookmarks { get; set; }

		public string Keywords { get; set; }

		public string Creator { get; set; }

		public bool Encrypted { get; set; }

		public bool PasswordProtected { get; set; }

		public RectangleF PageRectangle { get; set; }

		public EncryptionAlgorithm EncryptionAlgorithm { get; set; }

		public bool PermissionPrinting { get; set; }

		public bool PermissionModifyDocument { get; set; }

		public bool PermissionContentExtraction { get; set; }

		public bool PermissionModifyAnnotations { get; set; }

		public bool PermissionFillForms { get; set; }

		public bool PermissionAccessibility { get; set; }

		public bool PermissionAssemble { get; set; }

		public bool PermissionHighQualityPrint { get; set; }

		public List<KeyValuePair<string, string>> CustomProperties { get; set; }

		public FieldsSummary FieldsInfo { get; set; }

		public int AttachmentCount { get; set; }
	}

	/// <summary>
	/// The form fields of a document summary.
	/// </summary>
	public class FieldsSummary
	{
		public List<FormFieldSummary> Fields { get; set; }
	}

	/// <summary>
	/// One form field of a document summary: type, names, page and position, value and items.
	/// </summary>
	public class FormFieldSummary
	{
		public string Type { get; set; }

		public string FieldName { get; set; }

		public string AltFieldName { get; set; }

		public int PageIndex { get; set; }

		public float Left { get; set; }

		public float Top { get; set; }

		public float Width { get; set; }

		public float Height { get; set; }

		public string Value { get; set; }

		public string AltValue { get; set; }

		public string[] Items { get; set; }

		public string[] AltItems { get; set; }
	}
}
