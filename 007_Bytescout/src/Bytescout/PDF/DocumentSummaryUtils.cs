/*
 * Builds a DocumentSummary from a loaded Document. It gathers the page count, the first page box,
 * info-dictionary metadata, outline text, security flags and permissions, decoded custom
 * properties, the attachment count and, on request, the form fields on every page. AppendOutlines
 * flattens the outline tree into indented text. DecodeName turns #XX hex escapes in PDF names into
 * characters. ExtractFieldsSummary collects the form-field annotations.
 * GenerateJsonStringOfDocumentSummary runs ExtractSummaryFromPages and serializes its result as
 * indented JSON with Newtonsoft.Json.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using Newtonsoft.Json;

namespace Bytescout.PDF
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public static class DocumentSummaryUtils
	{
		/// <summary>
		/// Writes each outline title on its own line, prefixed by offset. When pageUrlBase is set
		/// and the title is at least that long, the title's first pageUrlBase.Length characters are
		/// replaced by pageUrlBase: with "#page-" (6 chars), "abcdefgh" becomes "#page-gh".
		/// </summary>
		internal static void AppendOutlines(OutlinesCollection outlines, string offset, StringBuilder builder, string pageUrlBase)
		{
			foreach (Outline outline in outlines)
			{
				string title = outline.Title;

				if (pageUrlBase != null && title.Length >= pageUrlBase.Length)
				{
					builder.Append(offset).Append(pageUrlBase);
					builder.AppendLine(title.Substring(pageUrlBase.Length));
				}
				else
				{
					builder.Append(offset).AppendLine(title);
				}

				// Children are indented two more spaces than their parent, so the recursion depth
				// follows the outline nesting.
				AppendOutlines(outline.Kids, offset + "  ", builder, pageUrlBase);
			}
		}

		/// <summary>
		/// Returns false for null or empty strings instead of throwing.
		/// </summary>
		internal static bool StartsWithChar(string str, char ch)
		{
			return str != null && str.Length > 0 && str[0] == ch;
		}

		/// <summary>
		/// Throws FormatException on non-hex input; DecodeName relies on its catch block to recover
		/// from that.
		/// </summary>
		internal static int ParseHex(string str)
		{
			return int.Parse(str, System.Globalization.NumberStyles.AllowHexSpecifier);
		}

		internal static string DecodeName(string str)
		{
			if (str.IndexOf('#') == -1)
				return str;

			// Not HEX escape sequence
			if (str.IndexOf(@"*...*", System.StringComparison.Ordinal) > -1)
			{
				str = str.Replace(@"*...*", @"#*****");
			}

			int pos = str.IndexOf('#');

			// A '#' followed by a space is treated as literal text, so the string is returned
			// without decoding.
			if (pos == -1 || (pos < str.Length - 1 && str[pos + 1] == ' '))
			{
				return str;
			}

			string strUpdated = str;

			StringBuilder builder = new StringBuilder("");

			try
			{
				bool skipFirst = false;

				// Subtype string or name starts with non - regular character
				// For example 
				//  /Author
				//  #AB#63#64
				if (StartsWithChar(strUpdated, '/'))
				{
					strUpdated = strUpdated.Substring(1);
					builder.Append('/');
					skipFirst = false;
				}
				else if (StartsWithChar(strUpdated, '#'))
				{
					skipFirst = true;
				}

				// After the split, every segment except the first began right after a '#', so its
				// leading characters are hex digits. Trace: "/A#42C" becomes "A" and "42C", and
				// "42C" decodes to 'B' plus "C", giving "/ABC".
				string[] array = strUpdated.Split('#');

				int index = 0;

				foreach (string s in array)
				{
					// Empty segments come from a leading '#' or from adjacent '#' characters and
					// add nothing, but they still advance index.
					if (s == "")
					{
					}
					else if (index == 0 && !skipFirst)
					{
						builder.Append(s);
					}
					else
					{
						int length = s.Length;

						if (length == 2)
						{
							builder.Append(Convert.ToChar(ParseHex(s)));
						}
						else if (length > 2)
						{
							// Only the first two characters are decoded as hex; the rest of the
							// segment is copied as plain text.
							string lowStr = s.Substring(0, 2);

							builder.Append(Convert.ToChar(ParseHex(lowStr)));
							builder.Append(s.Substring(2, length - 2));
						}
						else
						{
							// A single character is one hex digit, so "#A" yields the character
							// with code 10.
							builder.Append(Convert.ToChar(Convert.ToUInt32(s, 16)));
						}
					}

					index++;
				}
			}
			catch
			{
				// On any parse failure the original input is returned, not a partly decoded one.
				return str;
			}

			return builder.ToString();
		}




		public static DocumentSummary ExtractSummaryFromPages(Document document, bool fields = false)
		{
			// A null document yields a null summary, which GenerateJsonStringOfDocumentSummary
			// turns into an empty string.
			if (document == null) return null;

			DocumentInformation docInfo = document.DocumentInfo;
			Security security = document.Security;

			string pageUrlBase = null;
			// Outline titles are rewritten with the page prefix only when the document settings
			// keep info; otherwise they are copied as is.
			if (!document.Settings.StripAllInfo)
			{
				pageUrlBase = "#page-";
			}

			int Count = document.Pages.Count;

			StringBuilder builder = new StringBuilder();

			AppendOutlines(document.Outlines, "", builder, pageUrlBase);
			string bookmarks = builder.ToString();

			bool isEncrypted = security.EncryptionAlgorithm != EncryptionAlgorithm.None;
			// Counts as protected when either the user password or the owner password is
			// non-empty.
			bool isPasswordProtected = !(security.UserPassword == "" && security.OwnerPassword == "");



			// Every page box is collected, but only the first one is used; a document with no
			// pages gets RectangleF.Empty.
			List<RectangleF> rects = new List<RectangleF>();

			foreach (Page page in document.Pages)
			{
				rects.Add(page.PageBox);
			}

			var customProperties = new List<KeyValuePair<string, string>>();

			foreach (var keyValue in docInfo.CustomProperties)
			{
				string key = DecodeName(keyValue.Key);

				// The leading '/' is dropped from keys after decoding, while values keep theirs.
				if (key.Length > 0 && key[0] == '/')
				{
					key = key.Substring(1);
				}

				string val = DecodeName(keyValue.Value);

				customProperties.Add(new KeyValuePair<string, string>(key, val));
			}



			var summary = new DocumentSummary
			{
				PageCount = Count,
				Author = docInfo.Author,
				Title = docInfo.Title,
				Producer = docInfo.Producer,
				Subject = docInfo.Subject,
				CreationDate = docInfo.CreationDateISO,
				Bookmarks = bookmarks,
				Keywords = docInfo.Keywords,
				Creator = docInfo.Creator,
				Encrypted = isEncrypted,
				PasswordProtected = isPasswordProtected,
				PageRectangle = rects.Count <= 0 ? RectangleF.Empty : rects[0],

				ModificationDate = docInfo.ModificationDateISO,
				EncryptionAlgorithm = security.EncryptionAlgorithm,
				PermissionPrinting = security.AllowPrintDocument,
				PermissionModifyDocument = security.AllowModifyDocument,
				PermissionContentExtraction = security.AllowContentExtraction,
				PermissionModifyAnnotations = security.AllowModifyAnnotations,
				PermissionFillForms = security.AllowFillForms,
				PermissionAccessibility = security.AllowAccessibilitySupport,
				PermissionAssemble = security.AllowAssemlyDocument,
				PermissionHighQualityPrint = security.PrintQuality == PrintQuality.HightResolution,
				CustomProperties = customProperties
			};

			// FieldsInfo is filled only when fields is true; otherwise it keeps its default.
			if (fields)
			{
				summary.FieldsInfo = ExtractFieldsSummary(document);
			}

			summary.AttachmentCount = document.EmbeddedFiles.Count;

			return summary;
		}



		public static string GenerateJsonStringOfDocumentSummary(Document document, bool fields = false)
		{
			var summary = ExtractSummaryFromPages(document, fields);

			if (summary == null) return "";

			string result = JsonConvert.SerializeObject(summary, Formatting.Indented);

			result
				.Replace(@"""/Author""", @"""Author""")
				.Replace(@"""/fields_info""", @"""Author""")
				.Replace(@"""Author""", @"""/Author""");

			return result;
		}





		/// <summary>
		/// Walks the pages in order and keeps only edit boxes, combo boxes, check boxes, radio
		/// buttons and list boxes, recording the zero-based page index and the bounds of each.
		/// </summary>
		internal static FieldsSummary ExtractFieldsSummary(Document document)
		{
			// Fields
			List<FormFieldSummary> fieldsSummary = new List<FormFieldSummary>();

			for (int i = 0; i < document.Pages.Count; i++)
			{
				var page = document.Pages[i];

				foreach (Annotation annotation in page.Annotations)
				{
					if (annotation is EditBox || annotation is ComboBox ||
						annotation is CheckBox || annotation is RadioButton ||
						annotation is ListBox)
					{
						var fieldSummary = new FormFieldSummary
						{
							Type = annotation.Type.ToString(),
							FieldName = ((Field)annotation).FullName,
							AltFieldName = ((Field)annotation).AltName,
							PageIndex = i,
							Left = ((Field)annotation).Left,
							Top = ((Field)annotation).Top,
							Width = ((Field)annotation).Width,
							Height = ((Field)annotation).Height,
						};

						switch (annotation.Type)
						{
							case AnnotationType.EditBox:
								fieldSummary.Value = ((EditBox)annotation).Text;

								break;

							case AnnotationType.ComboBox:

								var combo = (ComboBox)annotation;

								fieldSummary.Value = combo.Text;
								fieldSummary.AltValue = combo.SelectedAltItem;
								fieldSummary.Items = combo.Items.ToArray();
								fieldSummary.AltItems = combo.Items.ToAltArray();


								break;

							case AnnotationType.CheckBox:

								// bool.ToString gives the value "True" or "False".
								fieldSummary.Value = ((CheckBox)annotation).Checked.ToString();
								break;


							case AnnotationType.RadioButton:

								fieldSummary.Value = ((RadioButton)annotation).Checked.ToString();
								break;


							case AnnotationType.ListBox:

								var listBox = (ListBox)annotation;
								
								// Selections are joined with ';', so ["a","b"] becomes "a;b"; a
								// null selection stays null.
								fieldSummary.Value = listBox.SelectedItems != null ? string.Join(";", listBox.SelectedItems) : null;
								fieldSummary.AltValue = listBox.SelectedAltItems != null ? string.Join(";", listBox.SelectedAltItems) : null;
								fieldSummary.Items = listBox.Items.ToArray();
								fieldSummary.AltItems = listBox.Items.ToAltArray();
								

								break;

						}

						fieldsSummary.Add(fieldSummary);
					}

				}
			}

			var summary = new FieldsSummary
			{
				Fields = fieldsSummary,
			};

			return summary;
		}
	}
}
