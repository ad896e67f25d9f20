/*
 * Turns a PdfPage into a WidgetRecord and then into serialized text. BuildWidget gathers strings
 * from page.Metadata, flags from page.Settings and a text dump of page.TextNodes made by
 * AppendTextTree. It also collects the annotation rectangles and the custom properties, running
 * each key and value through UnescapeName. When asked, ToWidgetList adds one WidgetField per
 * supported form field. BuildWidgetString serializes the record with indentation and then rewrites
 * some text in the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

internal static class WidgetBuilder
{
	/// <summary>
	/// Walks the tree depth first, one line per node, adding three spaces of indent per level. When
	/// text is given and a node's text is at least as long, its first text.Length characters are
	/// replaced by text: text "ab" and node "xyz" give "abz". BuildWidget passes null, so every
	/// node is written unchanged.
	/// </summary>
	internal static void AppendTextTree(NodeCollection nodes, string indent, StringBuilder builder, string text)
	{
		foreach (TextNode child in nodes)
		{
			string s = child.Text;
			if (text != null && s.Length >= text.Length)
			{
				builder.Append(indent).Append(text);

				string htmlTag = s.Substring(text.Length);
				builder.AppendLine(htmlTag);
			}
			else
			{
				builder.Append(indent).AppendLine(s);
			}

			AppendTextTree(child.Children, indent + "   ", builder, text);
		}
	}

	/// <summary>
	/// Returns false for null or empty strings.
	/// </summary>
	internal static bool StartsWithChar(string s, char symbol)
	{
		if (s == null)
		{
			return false;
		}

		if (s.Length > 0)
		{
			return s[0] == symbol;
		}

		return false;
	}

	internal static int ParseHexCode(string a)
	{
		// Accepts bare hex digits only. Anything else throws, and UnescapeName catches that.
		return int.Parse(a, System.Globalization.NumberStyles.AllowHexSpecifier);
	}

	/// <summary>
	/// Decodes #xx hex escapes by splitting on '#'. The first piece is kept as is, and each later
	/// piece gives a char from its first two hex digits followed by the rest, so "/A#20B" becomes
	/// "/A B". A one-digit piece is read as a single hex digit, and empty pieces from "##" or a
	/// trailing '#' are dropped.
	/// </summary>
	internal static string UnescapeName(string xfaText)
	{
		int start = xfaText.IndexOf('#');

		if (start == -1)
		{
			return xfaText;
		}

		int end = xfaText.IndexOf(StringTable.GetString("", 63646), System.StringComparison.Ordinal);

		if (end > -1)
		{
			// Every later return, including the failure path, gives this replaced text rather than
			// the original argument.
			xfaText = xfaText.Replace(StringTable.GetString("", 63646), "/");
		}

		int lastIndex = xfaText.IndexOf('#');

		if (lastIndex == -1)
		{
			return xfaText;
		}

		// Only the first '#' is tested: if a space follows it, nothing is decoded.
		if (lastIndex < xfaText.Length - 1 && xfaText[lastIndex + 1] == ' ')
		{
			return xfaText;
		}

		string strTmp = xfaText;

		StringBuilder strNewStr = new StringBuilder("");

		try
		{
			bool bSlash = false;

			// A leading slash is cut off before splitting so the first piece does not include it,
			// and is written to the output on its own.
			if (StartsWithChar(strTmp, '/'))
			{
				// if the string begins with the '/' symbol
				strTmp = strTmp.Substring(1);
				strNewStr.Append('/');
				bSlash = false;
			}
			else if (StartsWithChar(strTmp, '#'))
			{
				bSlash = true;
			}

			string[] delitedString = strTmp.Split(new char[] { '#' });
			for (int i = 0; i < delitedString.Length; i++)
			{
				string s = delitedString[i];
				if (s != "")
				{
					if (i == 0 && !bSlash)
					{
						// restore without changes
						strNewStr.Append(s);
					}
					else
					{
						int length = s.Length;
						if (length == 2)
						{
							strNewStr.Append(Convert.ToChar(ParseHexCode(s)));
						}
						else if (length > 2)
						{
							string numToConvert = s.Substring(0, 2);
							strNewStr.Append(Convert.ToChar(ParseHexCode(numToConvert)));
							strNewStr.Append(s.Substring(2, length - 2));
						}
						else
						{
							strNewStr.Append(Convert.ToChar(Convert.ToUInt32(s, 16)));
						}
					}
				}
			}
		}
		catch
		{
			return xfaText;
		}

		return strNewStr.ToString();
	}

	public static WidgetRecord BuildWidget(PdfPage page, bool includeWidgets = false)
	{
		if (page == null)
			return null;

		MetadataStore info = page.Metadata;
		FieldSettings settings = page.Settings;
		int count = page.Annotations.Count;

		StringBuilder builder = new StringBuilder();
		AppendTextTree(page.TextNodes, "", builder, null);
		string content = builder.ToString();

		// IsLocked means any Style other than the enum's default. HasContent is true when Text or
		// AlternateText differs from the empty string, and a null value also differs.
		bool isLocked = settings.Style != default(AnnotationStyle);
		bool hasContent = settings.Text != "" || settings.AlternateText != "";

		var bounds = new List<RectangleF>();

		foreach (Annotation annotation in page.Annotations)
		{
			bounds.Add(annotation.Rectangle);
		}

		var extraFields = new List<KeyValuePair<string, string>>();

		foreach (KeyValuePair<string, string> property in info.CustomProperties)
		{
			string key = UnescapeName(property.Key);
			// Only keys lose a leading slash; values are unescaped but otherwise kept.
			if (key.Length > 0 && key[0] == '/')
			{
				key = key.Substring(1);
			}

			string value = UnescapeName(property.Value);
			extraFields.Add(new KeyValuePair<string, string>(key, value));
		}

		// Bounds uses only the first collected rectangle, or RectangleF.Empty when there are none.
		// IsVisible holds only when Visibility equals the enum's default value.
		var record = new WidgetRecord()
		{
			Count = count,
			Subject = info.Subject,
			Title = info.Title,
			Creator = info.Author,
			Producer = info.Keywords,
			CreationDate = info.CreationDateText,
			Content = content,
			Keywords = info.Creator,
			Author = info.Producer,
			IsLocked = isLocked,
			HasContent = hasContent,
			Bounds = bounds.Count > 0 ? bounds[0] : RectangleF.Empty,
			ModifiedText = info.ModificationDateText,
			Style = settings.Style,
			IsReadOnly = settings.ReadOnly,
			IsRequired = settings.Required,
			IsMultiline = settings.Multiline,
			IsPassword = settings.Password,
			IsComb = settings.Comb,
			IsNoExport = settings.NoExport,
			IsRichText = settings.RichText,
			IsVisible = settings.Visibility == default(WidgetVisibility),
			ExtraFields = extraFields,
		};

		if (includeWidgets)
		{
			record.Widgets = ToWidgetList(page);
		}

		record.PageCount = page.Pages.Count;

		return record;
	}

	public static string BuildWidgetString(PdfPage page, bool includeWidgets = false)
	{
		WidgetRecord record = BuildWidget(page, includeWidgets);

		// A null page gives an empty string instead of serialized output.
		if (record == null)
			return "";

		string json = Serializer.Serialize(record, OutputFormat.Indented);

		// In effect every occurrence of any of the three StringTable strings ends up as the first
		// one. The first two are mapped to the third, and the third is then mapped to the first.
		json = json.Replace(StringTable.GetString("", 62048), StringTable.GetString("", 59733))
			.Replace(StringTable.GetString("", 61506), StringTable.GetString("", 59733))
			.Replace(StringTable.GetString("", 59733), StringTable.GetString("", 62048));

		return json;
	}

	/// <summary>
	/// Annotations are visited by index, and that index goes into PageIndex. Items that are not
	/// text, combo box, check box, radio button or list box fields are skipped.
	/// </summary>
	internal static WidgetCollection ToWidgetList(PdfPage page)
	{
		var fields = new List<WidgetField>();

		for (int i = 0; i < page.Annotations.Count; i++)
		{
			Annotation annotation = page.Annotations[i];

			foreach (AnnotationItem item in annotation.Items)
			{
				TextField editBox = item as TextField;

				if (editBox == null && !(item is ComboBoxField) && !(item is CheckBoxField) && !(item is RadioButtonField) && !(item is ListBoxField))
					continue;

				// Every accepted type must derive from both FormWidget and PositionedWidget, or
				// these casts throw InvalidCastException.
				FormWidget widget = (FormWidget)item;
				PositionedWidget positioned = (PositionedWidget)widget;

				var field = new WidgetField()
				{
					Type = item.Type.ToString(),
					FieldName = widget.Name,
					Label = widget.Label,
					PageIndex = i,
					Left = positioned.Left,
					Top = positioned.Top,
					Right = positioned.Right,
					Bottom = positioned.Bottom
				};

				// The switch goes by item.Type, not by the runtime class. An item whose Type
				// matches no case keeps a null Value but is still added.
				switch (item.Type)
				{
					case Bytescout.PDF.AnnotationType.EditBox:
						field.Value = ((TextField)item).Text;
						break;
					case Bytescout.PDF.AnnotationType.ComboBox:
						ComboBoxField comboBox = (ComboBoxField)item;
						field.Value = comboBox.Value;
						field.ExportValue = comboBox.ExportValue;
						field.ItemNames = comboBox.Items.GetNames();
						field.ItemValues = comboBox.Items.GetValues();
						break;
					case Bytescout.PDF.AnnotationType.CheckBox:
						field.Value = ((CheckBoxField)item).Checked.ToString();
						break;
					case Bytescout.PDF.AnnotationType.RadioButton:
						field.Value = ((RadioButtonField)item).Selected.ToString();
						break;
					case Bytescout.PDF.AnnotationType.ListBox:
						ListBoxField listBox = (ListBoxField)item;
						field.Value = listBox.SelectedValues != null ? string.Join(",", listBox.SelectedValues) : null;
						field.ExportValue = listBox.SelectedExports != null ? string.Join(",", listBox.SelectedExports) : null;
						field.ItemNames = listBox.Items.GetNames();
						field.ItemValues = listBox.Items.GetValues();
						break;
				}

				fields.Add(field);
			}
		}

		return new WidgetCollection() { Items = fields };
	}
}
